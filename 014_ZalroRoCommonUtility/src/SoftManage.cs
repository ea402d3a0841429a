/*
 * Holds process-wide settings: a factory-mode flag set at startup, and a rule table loaded once by
 * the static constructor from an XML file. Each functions element becomes a named group that maps
 * rule_no to a pipe-separated list of function names. IsSoftRule reports whether a function is
 * listed under a rule in a matching group. VersionCheck compares two four-part version strings and
 * does not use the rules.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

namespace ZalroRo.Common.Utility
{
    public static class SoftManage
    {
        /// <summary>
        /// Name comes from the functions element's name attribute, and RuleTable maps rule_no to
        /// rule_function.
        /// </summary>
        private struct RuleStruct
        {
            public string Name;
            public Dictionary<string, string> RuleTable;
        }

        private static List<RuleStruct> ruleList;

        /// <summary>
        /// 工場モード（起動時に設定）
        /// </summary>
        public static bool FactoryMode { get; private set; }

        public static void SetFactoryMode(bool isFactoryMode)
        {
            FactoryMode = isFactoryMode;
        }

        /// <summary>
        /// Runs before the class is first used. A missing or malformed file leaves the rule list
        /// empty or partial, and IsSoftRule then returns false for the groups that are missing.
        /// </summary>
        static SoftManage()
        {
            ruleList = new List<RuleStruct>();
            ReadSoftRule();
        }

        /// <summary>
        /// ソフトバージョンの比較結果を返却
        /// 1 大 -1 小 0 該当 -9 エラー
        /// </summary>
        /// <param name="version1"></param>
        /// <param name="version2"></param>
        /// <returns></returns>
        public static int VersionCheck(string version1, string version2)
        {
            string[] ver1 = version1.Split('.');
            string[] ver2 = version2.Split('.');
            if (ver1.Count() != ver2.Count())
            {
                return -9;
            }

            if (ver1.Count() != 4)
            {
                return -9;
            }
            try
            {
                for (int i = 0; i < ver1.Count(); i++)
                {
                    if (int.Parse(ver1[i]) < int.Parse(ver2[i]))
                    {
                        return 1;
                    }
                    if (int.Parse(ver1[i]) > int.Parse(ver2[i]))
                    {
                        return -1;
                    }
                }
            }
            catch
            {
                return -9;
            }

            return 0;
        }

        /// <summary>
        /// XMLファイル読込
        /// </summary>
        private static void ReadSoftRule()
        {
            // Relative path, resolved against the process's current directory.
            string filePath = Path.Combine(new string[] { "Resources", "CommonData", "settings.xxsrl" });
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(filePath);
                XmlAttributeCollection att;
                foreach (XmlNode xnRoot in doc.GetElementsByTagName("functions"))
                {
                    RuleStruct rstr;
                    rstr = new RuleStruct();
                    rstr.RuleTable = new Dictionary<string, string>();
                    att = xnRoot.Attributes;
                    // A missing name, rule_no, rule_function or rule_comment attribute throws and
                    // ends the load, but groups added before that point are kept.
                    rstr.Name = att["name"].Value;
                    foreach (XmlNode xn in xnRoot.ChildNodes)
                    {
                        if (xn.Name == "rules")
                        {
                            att = xn.Attributes;
                            string ruleNo = att["rule_no"].Value;
                            string ruleFuncName = att["rule_function"].Value;
                            string comment = att["rule_comment"].Value;
                            // A repeated rule_no within a group keeps its first entry.
                            if (rstr.RuleTable.ContainsKey(ruleNo) == false)
                            {
                                rstr.RuleTable.Add(ruleNo, ruleFuncName);
                            }
                        }
                    }
                    ruleList.Add(rstr);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// ルールNoと機能チェック
        /// </summary>
        /// <param name="ruleFunction">ライブラリ名称</param>
        /// <param name="ruleNo">ルールNo</param>
        /// <param name="func">関数名</param>
        /// <returns>true : 該当 false : 非該当</returns>
        public static bool IsSoftRule(string ruleFunction, string ruleNo, string func)
        {
            if (string.IsNullOrEmpty(ruleFunction))
            {
                return false;
            }
            // Only the part after the last dot is used, and it matches any group whose name
            // contains it, so X.Y.Motion matches a group named MotionRules. The function name must
            // then equal one of the pipe-separated entries exactly.
            string[] ruleParts = ruleFunction.Split('.');
            foreach (var rule in ruleList)
            {
                if (rule.Name.IndexOf(ruleParts[ruleParts.Length - 1]) >= 0 && rule.RuleTable.ContainsKey(ruleNo) == true)
                {
                    string[] funcs = rule.RuleTable[ruleNo].Split('|');
                    foreach (string f in funcs)
                    {
                        if (f.Equals(func) == true)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }
    }
}
