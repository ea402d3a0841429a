/*
 * Static helpers that turn strings into numbers, lists and regex matches. Most of them report bad
 * text through a caller-supplied fallback, a bool or a result code. The list parsers build on
 * ToStringValueList, and the candidate functions build on the list parsers. A pipe-separated value
 * list and a caption list are matched by position, so a value's index selects its caption.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace ZalroRo.Common.Utility
{
    public static class StringManipulations
    {
        /// <summary>
        /// 正規表現の適合文字列構築
        /// </summary>
        /// <param name="src">任意文字列</param>
        /// <param name="pattern">適合する正規表現</param>
        /// <returns>正規表現に適合した文字列</returns>
        public static string GetRegPattern(string src, string pattern)
        {
            // Returns the first match of pattern in src, or an empty string when there is none, so
            // an empty match looks the same as no match. The pattern is compiled again on every
            // call.
            string reVal = "";
            Regex reg = new Regex(pattern);
            Match match = reg.Match(src);
            if (match.Success == true)
            {
                reVal = match.Value;
            }
            return reVal;
        }

        /// <summary>
        /// double.TryParse uses the current culture, so the decimal separator depends on it. init
        /// is returned for null, empty or unparseable text.
        /// </summary>
        public static double ToDoubleValue(string str, double init)
        {
            double result = 0;
            if (double.TryParse(str, out result) == true)
            {
                return result;
            }
            return init;
        }

        /// <summary>
        /// 任意の文字列をデフォルト付きで数値に変換
        /// </summary>
        /// <param name="str">任意文字列</param>
        /// <param name="init">失敗した時の初期値</param>
        /// <returns>変換した結果</returns>
        public static int ToIntValue(string str, int init)
        {
            // Failure covers null, empty and non-integer text as well as values outside the int
            // range, such as 2147483648.
            int result = 0;
            if (int.TryParse(str, out result) == true)
            {
                return result;
            }
            return init;
        }
        /// <summary>
        /// 文字列を数字に変換する
        /// </summary>
        /// <param name="text">文字列</param>
        /// <returns>
        /// 数値：成功（変換可能な数値形式の文字列）
        /// Null：失敗（変換できない文字列（Empty含む）
        /// </returns>
        public static int? ToIntValue(string text)
        {
            int result = 0;
            if (int.TryParse(text, out result) == true)
            {
                return result;
            }

            return null;
        }
        /// <summary>
        /// Returns false on a format or overflow error, leaving retVal = init, unless isRequired is
        /// set, in which case it throws ZalroRoException. A null str is not caught.
        /// </summary>
        public static bool ToIntValueAllowOverFlow(string str, int init, bool isRequired, out int retVal)
        {
            bool iRet = true;
            retVal = init;
            try
            {
                retVal = int.Parse(str);
            }
            catch (System.OverflowException)
            {
                iRet = false;
                if (isRequired == true)
                {
                    throw new ZalroRoException();
                }
            }
            catch (System.FormatException)
            {
                iRet = false;
                if (isRequired == true)
                {
                    throw new ZalroRoException();
                }
            }

            return iRet;
        }


        /// <summary>
        /// PV CV等から数値を取得する
        /// </summary>
        /// <param name="startStr"></param>
        /// <param name="src"></param>
        /// <returns></returns>
        public static int GetIntValueFromStartsByStr(string startStr, string src)
        {
            // Finds startStr followed by digits and returns that digit run, so PV on "AB PV12 C"
            // gives 12; the result is -1 when there is no match. startStr is treated as regex
            // syntax, not literal text, and any digits inside it are taken too: D1 on "D15" gives
            // 15.
            int returnVal = -1;
            Regex reg = new Regex(startStr + "[0-9]+");
            Match match = reg.Match(src);
            if (match.Success == true)
            {
                Regex reg2 = new Regex("[0-9]+");
                Match match2 = reg2.Match(match.Value);
                if (match2.Success == true)
                {
                    // An overflowing digit run makes TryParse set returnVal to 0, so the result is
                    // 0 rather than -1.
                    Int32.TryParse(match2.Value, out returnVal);
                }
            }

            return returnVal;

        }
        /// <summary>
        /// PV CV等から数値を取得する
        /// </summary>
        /// <param name="startStr">指定文字列</param>
        /// <param name="src">対象文字列</param>
        /// <param name="retVal">戻り値</param>
        /// <returns>戻り値が取得できたかの論理値(true:値が取得できた false:取得できなかった)</returns>
        public static bool GetIntValueFromStartsByStr(string startStr, string src, out int retVal)
        {
            // Same search as above. retVal is 0 and the result is false when nothing is found or
            // the number overflows.
            bool retBool = false;
            retVal = 0;
            Regex reg = new Regex(startStr + "[0-9]+");
            Match match = reg.Match(src);
            if (match.Success == true)
            {
                Regex reg2 = new Regex("[0-9]+");
                Match match2 = reg2.Match(match.Value);
                if (match2.Success == true)
                {
                    if (Int32.TryParse(match2.Value, out retVal) == true)
                    {
                        retBool = true;
                    }
                }
            }
            return retBool;

        }
        /// <summary>
        /// 数値をHEXNumber対応して数値に変換
        /// </summary>
        /// <param name="str"></param>
        /// <param name="init"></param>
        /// <returns></returns>
        public static int ToHexValue(string str, int init)
        {
            // Converts only text made entirely of hex digits, so a 0x prefix or spaces give init;
            // 1A gives 26. Convert.ToInt32 with base 16 reads eight digits as two's complement
            // (FFFFFFFF gives -1) and throws OverflowException for more than eight.
            int iRet = init;
            string strPatn = GetRegPattern(str, "[^0-9a-fA-F]");
            if (strPatn == "")
            {
                iRet = Convert.ToInt32(str, 16);
            }

            return iRet;
        }


        /// <summary>
        /// 文字列をInt値に変換
        /// </summary>
        /// <param name="deviceValue">対象文字列</param>
        /// <param name="takeStartPos">取得する開始位置</param>
        /// <param name="takeEndPos">取得する終了位置</param>
        /// <returns>int値になった値</returns>
        public static int ResolutValue(string deviceValue, int takeStartPos, int takeEndPos)
        {
            int retVal = 0;
            int tmpVal = 0;
            // A parsable negative value is returned unchanged, without slicing.
            if (int.TryParse(deviceValue, out tmpVal) == true)
            {
                if (tmpVal < 0)
                {
                    return tmpVal;
                }
            }

            string devCheck = deviceValue;
            // Left-pads the text with zeros to takeEndPos characters, then keeps positions
            // takeEndPos down to takeStartPos, counted from the right starting at 1. For example,
            // "12345" with 2 and 4 gives "234", and "7" with 1 and 3 gives "007", which is 7. A
            // takeEndPos of 0 or less keeps the whole string.
            if (0 < takeEndPos)
            {
                int addLen = takeEndPos - devCheck.Length;
                if (0 < addLen)
                {
                    for (int i = 0; i < addLen; i++)
                    {
                        devCheck = "0" + devCheck;
                    }
                }
                int indexStart = devCheck.Length - takeEndPos;
                int indexLen = takeEndPos - takeStartPos + 1;
                devCheck = devCheck.Substring(indexStart, indexLen);
            }
            // Text that still does not parse gives 0.
            if (int.TryParse(devCheck, out tmpVal) == true)
            {
                retVal = tmpVal;
            }
            return retVal;

        }


        /// <summary>
        /// 文字列を処理した値をListに格納する
        /// </summary>
        /// <param name="value">文字列値</param>
        /// <param name="resultList">返却用Lst</param>
        /// <param name="spl">文字区切り</param>
        public static void ToStringValueList(string value, out List<string> resultList, Char spl = '|')
        {
            // A null value throws. An empty string gives a list with one empty element, which is
            // why the numeric list parsers return false for empty input.
            string[] splwords = value.Split(spl);
            resultList = splwords.ToList<string>();
        }

        /// <summary>
        /// 文字列を処理した値をInt値としてListに格納する
        /// </summary>
        /// <param name="value"></param>
        /// <param name="resultList"></param>
        /// <param name="spl">文字区切り</param>
        public static bool ToIntValueList(string value, out List<int> resultList, Char spl = '|')
        {
            // Stops at the first element that does not parse and returns false, keeping the
            // elements parsed so far: 1|2|x gives [1, 2] and false.
            bool retVal = false;
            resultList = new List<int>();
            List<string> lst = new List<string>();
            ToStringValueList(value, out lst, spl);
            for (int i = 0; i < lst.Count(); i++)
            {
                int tmpVal = 0;
                if(int.TryParse(lst[i], out tmpVal) == true)
                {
                    resultList.Add(tmpVal);
                }
                else
                {
                    return retVal;
                }
            }
            return true;
        }

        /// <summary>
        /// Same as ToIntValueList, but uses double.TryParse with the current culture.
        /// </summary>
        public static bool ToDoubleValueList(string value, out List<double> resultList, Char spl = '|')
        {
            bool retVal = false;
            resultList = new List<double>();
            List<string> lst = new List<string>();
            ToStringValueList(value, out lst, spl);
            for (int i = 0; i < lst.Count(); i++)
            {
                double tmpVal = 0;
                if (double.TryParse(lst[i], out tmpVal) == true)
                {
                    resultList.Add(tmpVal);
                }
                else
                {
                    return retVal;
                }
            }
            return true;
        }

        /// <summary>
        /// 候補値をListから検証しかつ名称も返却する。
        /// </summary>
        /// <param name="candidateCaption"></param>
        /// <param name="candidateValue"></param>
        /// <param name="caption"></param>
        public static CandidateResults GetCandidateCaption(string candidateCaption, string candidateValue, int value, out string caption, string defaultCaption = null, int defaultIndex = -1)
        {
            // Forwards to the overload that also returns an index and discards that index; the
            // overload overwrites the assignments made here.
            caption = defaultCaption;
            int index = defaultIndex;
            return GetCandidateCaption(candidateCaption, candidateValue, value, out caption, out index, defaultCaption, defaultIndex);
        }


        /// <summary>
        /// 候補値をListから検証しかつ名称も返却する。添字も返却する。
        /// </summary>
        /// <param name="candidateCaption"></param>
        /// <param name="candidateValue"></param>
        /// <param name="value"></param>
        /// <param name="caption"></param>
        /// <param name="index"></param>
        /// <param name="defaultCaption"></param>
        /// <param name="defaultIndex"></param>
        /// <returns></returns>
        public static CandidateResults GetCandidateCaption(string candidateCaption, string candidateValue, int value, out string caption, out int index, string defaultCaption = null, int defaultIndex = -1)
        {
            CandidateResults retVal = CandidateResults.Success;

            // 値が候補にない場合は既定値が返却される。
            caption = defaultCaption;
            List<string> capList = null;
            ToStringValueList(candidateCaption, out capList);
            // Preloads the fallback caption from defaultIndex; it is kept when the value list is
            // invalid or the value is not found. For example, with captions Off|On, values 0|1 and
            // default index 0, value 1 gives On with Success and value 5 gives Off with
            // NoCorresponding.
            index = defaultIndex;


            //文字列はとりあえずdefaultIndexで取っておく
            if (0 <= index && index < capList.Count())
            {
                caption = capList[index];
            }

            // No defaultIndex is passed, so index is -1 whenever the value is missing or the list
            // is invalid; defaultIndex only chooses the fallback caption.
            retVal = GetCandidateValueIndex(candidateValue, value, out index);
            if (retVal != CandidateResults.Success)
            {
                return retVal;
            }

            //添字が配列不足で取得されたものが問題のもの
            if (index < 0 || capList.Count() <= index)
            {
                // Also covers a value found at a position that the caption list does not have.
                return CandidateResults.NoCorresponding;
            }

            caption = capList[index];

            return retVal;
        }

        /// <summary>
        /// 候補値が有効なものかを調べて添え字を返却する。添え字は既定値を返却する。
        /// </summary>
        /// <param name="candidateValue"></param>
        /// <param name="value"></param>
        /// <param name="index"></param>
        /// <param name="defaultIndex"></param>
        /// <returns></returns>
        public static CandidateResults GetCandidateValueIndex(string candidateValue, int value, out int index, int defaultIndex = -1)
        {
            // Returns Success even when the value is absent, with index -1 rather than
            // defaultIndex. Only a list that fails to parse gives InvalidValues, with index left
            // at defaultIndex. With duplicate values, the first index is returned.
            index = defaultIndex;
            CandidateResults retVal = CandidateResults.Success;
            List<int> valLst = null;
            if (ToIntValueList(candidateValue, out valLst) == false)
            {
                return CandidateResults.InvalidValues;
            }

            //候補の値
            index = valLst.FindIndex
                (
                    v => { return v == value; }
                );

            return retVal;
        }

        public enum CandidateResults
        {
            /// <summary>
            /// 成功
            /// </summary>
            Success = 0,

            /// <summary>
            /// 候補の値が不正
            /// </summary>
            InvalidValues = 1,

            /// <summary>
            /// 候補の値にある一致するものがない。
            /// </summary>
            NoCorresponding = 2,
            /// <summary>
            /// None and COMPLETED are aliases with the same value as Success, so they compare equal
            /// to it.
            /// </summary>
            None = Success, COMPLETED = Success,
        }

        /// <summary>
        /// Ascii制御文字除外の文字列変換
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static string ReplaceAllowedStr(string input, string repStr = " ")
        {
            // Control characters, including tab, CR and LF, are replaced first, then the
            // XML-special characters > < & " ', each by repStr. With the default repStr, "a<b"
            // followed by a newline becomes "a b ".
            string exStr = @"(>|<|&|\""|')";    // XML特殊文字
            return Regex.Replace(Regex.Replace(input, @"\p{Cc}", repStr), exStr, repStr);
        }

        /// <summary>
        /// CR/LF区切りでテキストの
        /// 行数を返却する
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static int LineCount(string text)
        {
            // Splits only on Environment.NewLine ("\r\n" on Windows), so bare \n breaks are not
            // counted. An empty string counts as one line, and a trailing newline adds one more.
            string[] lines = text.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
            return lines.Length;
        }
    }
}
