/*
 * Merges elements from one LINQ to XML tree into another. getNodesWithAttribute collects matching
 * elements from a source tree into a dictionary keyed by one of their attributes. The dictionary
 * overload of rewriteActionNodes then finds, for each entry, the destination element whose
 * attribute holds the same value and overwrites or deletes it. When nothing matches, it can
 * instead add the entry under a parent chosen by addByAttribute or addByName. Searches walk the
 * tree one depth at a time, direct children first. Listed attributes are stripped from inserted
 * elements: from descendants when the elements are collected, and from the element itself when it
 * is written.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Xml;
using System.Linq;

namespace ZalroRo.Common.Xml
{
    /// <summary>
    /// Every member is static; the public constructor does nothing and need not be called.
    /// </summary>
    public class XmlUtility
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public XmlUtility()
        {
        }

        /// <summary>
        /// 条件に最合致する要素を取得する
        /// </summary>
        /// <param name="conditionElement">条件要素</param>
        /// <param name="attr">属性名</param>
        /// <param name="value">取得する値</param>
        /// <param name="wantAttr">取得したい属性名</param>
        /// <param name="dictionary">結果(KeyValuePair:<取得したい属性値>、<要素>)</param>
        /// <returns>結果 true:成功、 false:失敗</returns>
        public static bool getNodesWithAttribute(XElement conditionElement, string attr, string value, string wantAttr, Dictionary<XAttribute, XElement> dictionary, List<string> deleteAttrList)
        {
            //引数不良
            if (conditionElement == null || string.IsNullOrEmpty(attr) || string.IsNullOrEmpty(value) || string.IsNullOrEmpty(wantAttr))
            {
                // A null or empty string argument stops the method before any search; dictionary
                // and deleteAttrList may be null.
                return false;
            }

            // Elements() on a sequence yields the children of every element in it, so each pass
            // moves one level deeper until a level is empty. Matches are gathered at every level,
            // so a match nested inside another match is collected too. For example, with attr
            // "key", value "1" and wantAttr "id", <root><a key="1" id="x"><a key="1"
            // id="y"/></a></root> maps id x to the outer a and id y to the inner one.
            for (IEnumerable<XElement> children = conditionElement.Elements(); children.Count() != 0; children = children.Elements())
            {
                //属性値がマッチする対象の要素を抽出する
                IEnumerable<XElement> elements = from rootElement in children where (string)rootElement.Attribute(attr) == value select rootElement;
                // Casting a missing attribute to string gives null, which never equals the
                // non-empty value, so elements without attr are passed over.
                if (elements.Count() != 0)
                {
                    //抽出した要素を取得
                    IEnumerator<XElement> conditionElements = elements.GetEnumerator();
                    while (conditionElements.MoveNext())
                    {
                        //指定した属性を抽出する
                        XAttribute wantKeyAttr = conditionElements.Current.Attribute(wantAttr);

                        //配下の要素から不要属性を削除する
                        if (deleteAttrList != null)
                        {
                            // Only descendants of the match lose the listed attributes; the match
                            // keeps its own, which the overwrite branch of rewriteActionNodes
                            // strips later.
                            deleteChildrenElementAttribute(conditionElements.Current, deleteAttrList);
                        }

                        //ディクショナリ・リスト生成
                        if (dictionary == null)
                        {
                            dictionary = new Dictionary<XAttribute, XElement>();
                        }

                        //発見情報格納
                        if (wantKeyAttr != null)
                        {
                            // Keys are XAttribute objects compared by reference, so two matches
                            // with equal wantAttr values stay separate entries. A match without
                            // wantAttr is still stripped but is not recorded.
                            dictionary.Add(wantKeyAttr, conditionElements.Current);
                        }
                    }
                }
            }
            // True means only that the arguments were valid; zero matches also return true.
            return true;
        }

        /// <summary>
        ///  最終ファイル最上位要素直下に対して、凡用ファイル要素（フィルタ）を書き込む(上書き・追加)
        /// </summary>
        /// <param name="dstElement">最終書き込み先要素</param>
        /// <param name="dictionary">キー：凡用ファイル取得済みの属性(例えば、<"actionAttribute1">value1で抽出したのであれば"15"などキー1属性値)</param>
        /// <param name="attr">検索対象の属性名(キー1用属性名)</param>
        /// <param name="action">要素が見つからなかったときのアクション（add/overwrite/delete）</param>
        /// <param name="actionFlg">アクションフラグ 0:属性で指定した場合、 1:ノード名で指定した場合</param>
        /// <param name="parent">addの場合の取得したい属性値での属性名(最終書き込み先にて親要素としてaddで追加したい場合は、追加したい要素名)</param>
        /// <returns>結果 true:成功、 false:失敗</returns>
        public static bool rewriteActionNodes(XElement dstElement, Dictionary<XAttribute, XElement> dictionary, string attr, string action, int actionFlg, string parent, List<string> deleteAttrList)
        {
            //引数不良
            if (dstElement == null || dictionary == null || string.IsNullOrEmpty(attr) || string.IsNullOrEmpty(action))
            {
                // Invalid arguments leave dstElement unchanged.
                return false;
            }

            //辞書のキーを取得
            foreach (XAttribute key in dictionary.Keys)
            {
                //辞書から取得済み要素情報を取得
                XElement extractElem = dictionary[key];

                //dictionaryのvalue取得できなかったら失敗
                if (extractElem == null)
                {
                    //失敗
                    return false;
                }

                //最上位要素から再帰で対象要素を親から順番に探索する
                for (IEnumerable<XElement> children = dstElement.Elements(); children.Count() != 0; children = children.Elements())
                {
                    //属性値がマッチする対象の要素を抽出する
                    IEnumerable<XElement> elements = from rootElement in children where (string)rootElement.Attribute(attr) == key.Value select rootElement;
                    // Only the shallowest level with a match is acted on, and within it only the
                    // first match in document order. key.Value, the attribute value recorded by
                    // getNodesWithAttribute, is compared with attr on the destination side.
                    // Example: a key whose value is "15" with attr "id" finds <step id="15"/>
                    // directly under dstElement on the first pass.
                    if (elements.Count() != 0)
                    {
                        //属性が一致した要素
                        XElement remarkElement = elements.First();

                        //processChartに指定した要素が存在する
                        //overwriteか
                        if (action.Equals("overwrite"))
                        {
                            if (deleteAttrList != null)
                            {
                                // Only the inserted element's own attributes are stripped here;
                                // its descendants were stripped when getNodesWithAttribute
                                // collected it, if it was given the same list.
                                deleteElementAttribute(extractElem, deleteAttrList);
                            }

                            //置き換える
                            remarkElement.ReplaceWith(extractElem);
                        }
                        else if (action.Equals("delete"))
                        {
                            //deleteだったら削除する
                            remarkElement.Remove();
                        }
                        else
                        {
                            //dstElement候補要素階層取得失敗
                            break;
                        }

                        // Breaking right after ReplaceWith or Remove stops the lazy level query
                        // from being enumerated again over the changed tree. An unrecognised
                        // action such as "add" breaks out earlier, so a key that already has a
                        // match is left alone.
                        break;
                    }
                    else
                    {
                        //要素が一致していない場合、現存するかどうかはノード名比較で行う
                        //仕掛と機種など、要素を存在させる属性を持たせない場合などに対応
                        //追加属性エラー：何も実行しない
                        //上書きエラー：何も実行しない
                        //削除エラー：何も実行しない
                        if (actionFlg == 0) //属性で比較
                        {
                            // action cannot be null here because the method already returned false
                            // for it, so only "add" goes on; for overwrite or delete the search
                            // moves one level deeper.
                            if (!(action == null || action.Equals("add"))) //追加じゃないとき
                            {
                                //失敗
                                continue;
                            }

                            //追加を行う
                            if (string.IsNullOrEmpty(parent))
                            {
                                //失敗
                                continue;
                            }

                            // The add happens at the first level without a match, which is the
                            // direct children unless one of them matched. After a successful add,
                            // the break below ends the search, so an "add" key is never compared
                            // with deeper levels. A failed add moves on a level, where the same
                            // inputs fail again unless a match turns up.
                            if (!addByAttribute(dstElement, extractElem, attr, parent, deleteAttrList))
                            {
                                //失敗
                                continue;
                            }
                        }
                        else if (actionFlg == 1) //ノード名で比較
                        {
                            // Same rule as the attribute branch; only the way the new parent is
                            // chosen differs.
                            if (!(action == null || action.Equals("add"))) //追加じゃないとき
                            {
                                //失敗
                                continue;
                            }

                            //追加を行う
                            if (string.IsNullOrEmpty(parent))
                            {
                                //失敗
                                continue;
                            }

                            // addByName inserts under every element whose local name is parent, or
                            // under dstElement when none has that name.
                            if (!addByName(dstElement, extractElem, parent, deleteAttrList))
                            {
                                //失敗
                                continue;
                            }
                        }
                        else
                        {
                            // An actionFlg other than 0 or 1 never adds, but a match on a deeper
                            // level can still be overwritten or deleted.
                            continue;
                        }
                    }

                    // Reached only after a successful add; it ends the search for this key.
                    break;
                }

            }
            // False is returned only for invalid arguments or a null element in the dictionary,
            // and in that case keys handled earlier in the loop have already changed dstElement.
            return true;
        }

        /// <summary>
        /// 最終ファイル最上位要素直下に対して、凡用ファイル要素（フィルタ）を書き込む(上書き・追加)
        /// </summary>
        /// <param name="dstElement">最終書き込み先要素</param>
        /// <param name="conditionElement">条件</param>
        /// <param name="action">要素が見つからなかったときのアクション（add/overwrite/delete）</param>
        /// <returns>結果 true:成功、 false:失敗</returns>
        public static bool rewriteActionNodes(XElement dstElement, XElement conditionElement, string action, List<string> deleteAttrList)
        {
            //最上位要素直下に追加・上書き
            if (action == "add")
            {

                // The listed attributes are removed from conditionElement itself, so the caller's
                // element changes before it is inserted; its descendants keep their attributes.
                if (deleteAttrList != null)
                {
                    deleteElementAttribute(conditionElement, deleteAttrList);
                }

                // add appends conditionElement as the last child of dstElement.
                dstElement.Add(conditionElement);
            }
            else if (action == "overwrite")
            {
                if (deleteAttrList != null)
                {
                    deleteElementAttribute(conditionElement, deleteAttrList);
                }

                // overwrite replaces dstElement itself, not one of its children; LINQ to XML
                // throws InvalidOperationException when dstElement has no parent.
                dstElement.ReplaceWith(conditionElement);
            }
            else if (action == "delete")
            {
                // delete removes dstElement from its parent and ignores conditionElement.
                dstElement.Remove();
            }
            else
            {
                // Any other action, null included, changes nothing and returns false.
                return false;
            }

            return true;
        }

        /// <summary>
        ///  最終ファイルに任意ファイルにあった属性値を持つ要素に属性を書き込む（親属性を持つ要素が存在するかどうか、属性値で比較する）
        ///  あわせて最上位要素直下に要素の追加をする(親属性を持つ要素がなかった場合)
        /// </summary>
        /// <param name="dstElement">処理チャート</param>
        /// <param name="conditionElement">任意ファイル</param>
        /// <param name="attr">属性名</param>
        /// <param name="parent">あるか探索条件の属性名</param>
        /// <returns>結果 true:成功、false:失敗</returns>
        public static bool addByAttribute(XElement dstElement, XElement conditionElement, string attr, string parent, List<string> deleteAttrList)
        {
            //引数不良
            if (dstElement == null || conditionElement == null || string.IsNullOrEmpty(attr) || string.IsNullOrEmpty(parent))
            {
                return false;
            }

            //探索条件（親要素名）の属性名を取得する
            XAttribute parentAttr = conditionElement.Attribute(parent);

            //属性が取得できなった
            if (parentAttr == null || string.IsNullOrEmpty(parentAttr.Value))
            {
                // The value of conditionElement's parent attribute names the destination parent;
                // without it there is nowhere to look, so nothing is inserted.
                return false;
            }

            //条件を満たす要素を取得する
            List<XElement> elems = new List<XElement>();
            // Searches every level of dstElement, shallowest first, for elements whose attr equals
            // that value. Example: conditionElement <item ref="7"/> with parent "ref" and attr
            // "id" looks for id="7"; the first hit, or dstElement when there is none, receives the
            // item.
            getNodeByAttribute(dstElement, attr, parentAttr.Value, elems);

            //不要属性を削除する
            if (deleteAttrList != null)
            {
                //削除
                deleteElementAttribute(conditionElement, deleteAttrList);
            }

            //条件データより親属性情報を取得し属性値を持つ要素があれば属性追加
            if (elems.Count > 0)
            {
                //最初の要素
                elems.First().Add(conditionElement);
            }
            else
            {
                // With no match the element becomes the last direct child of dstElement, so the
                // add does not fail just because the parent is absent.
                dstElement.Add(conditionElement);
            }

            return true;
        }

        /// <summary>
        ///  最終ファイルに任意ファイルにあった属性値を持つ要素に属性を書き込む（親属性を持つ要素が存在するかどうか、ノード名で比較する）
        ///  あわせて最上位要素直下に要素の追加をする(親属性を持つ要素がなかった場合)
        /// </summary>
        /// <param name="dstElement">処理チャート</param>
        /// <param name="conditionElement">任意ファイル</param>
        /// <param name="parent">ノード名</param>
        /// <returns>結果 true:成功、false:失敗</returns>
        public static bool addByName(XElement dstElement, XElement conditionElement, string parent, List<string> deleteAttrList)
        {
            //引数不良
            if (dstElement == null || conditionElement == null || string.IsNullOrEmpty(parent))
            {
                return false;
            }

            //条件を満たす要素を取得する
            List<XElement> elems = new List<XElement>();
            // Matching is by local name at every depth, ignoring namespaces. Each match receives
            // conditionElement, and LINQ to XML copies an element that already has a parent, so
            // every match ends up with its own copy.
            getNodeByName(dstElement, parent, elems);

            //不要属性を削除する
            if (deleteAttrList != null)
            {
                //削除
                deleteElementAttribute(conditionElement, deleteAttrList);
            }

            //条件データより親属性情報を取得し属性値を持つ要素があれば属性追加
            if (elems.Count > 0)
            {
                //ノード名が一致するであろうIEnumerable群分のぶんループ
                foreach (XElement elem in elems)
                {
                    //階層ごとにelemに格納されるので、そこに格納
                    elem.Add(conditionElement);
                }
            }
            else
            {
                // Without a matching name the element is appended directly under dstElement, as in
                // addByAttribute.
                dstElement.Add(conditionElement);
            }

            return true;
        }

        /// <summary>
        ///  指定した属性と値で最上位要素直下から抽出している（名前空間名まで指定する）
        /// </summary>
        /// <param name="targetElement">対象要素</param>
        /// <param name="attr">属性（処理チャート側）</param>
        /// <param name="value">抽出値</param>
        /// <param name="elems">発見したエレメント(複数)</param>
        /// <returns>結果 true:成功、 false:失敗</returns>
        public static bool getNodeByAttribute(XElement targetElement, string attr, string value, List<XElement> elems)
        {
            //引数不良
            if (targetElement == null || string.IsNullOrEmpty(attr) || string.IsNullOrEmpty(value) || elems == null)
            {
                // elems must be supplied by the caller; results are appended to it, so entries
                // already in the list are kept.
                return false;
            }

            //処理チャートに最上位要素直下に条件を満たす対象要素が存在するか
            //対象は上位要素から再帰で対象要素を親から順番に探索する
            for (IEnumerable<XElement> children = targetElement.Elements(); children.Count() != 0; children = children.Elements())
            {
                //属性値がマッチする対象の要素を抽出する
                IEnumerable<XElement> elements = from rootElement in children where (string)rootElement.Attribute(attr) == value select rootElement;
                // All matches at every level are appended, shallowest level first and in document
                // order within a level; elements without attr never match because value is
                // non-empty.
                if (elements.Count() != 0)
                {
                    if (elems == null)
                    {
                        elems = new List<XElement>();
                    }

                    //抽出した要素を取得
                    IEnumerator<XElement> insertElemEnumerator = elements.GetEnumerator();
                    while (insertElemEnumerator.MoveNext())
                    {
                        elems.Add(insertElemEnumerator.Current);
                    }
                }
            }
            // Returns true whether or not anything was found; callers check elems.Count.
            return true;
        }

        /// <summary>
        ///  指定したノード名と値で最上位要素直下から抽出している（名前空間名まで指定する）
        /// </summary>
        /// <param name="targetElement">対象要素</param>
        /// <param name="name">ノード</param>
        /// <param name="elems">発見したエレメント(複数)</param>
        /// <returns>結果 true:成功、 false:失敗</returns>
        public static bool getNodeByName(XElement targetElement, string name, List<XElement> elems)
        {
            //引数不良
            if (targetElement == null || string.IsNullOrEmpty(name) || elems == null)
            {
                // Same contract as getNodeByAttribute: elems is required and is only appended to.
                return false;
            }

            //処理チャートに最上位要素直下に条件を満たす対象要素が存在するか
            for (IEnumerable<XElement> children = targetElement.Elements(); children.Count() != 0; children = children.Elements())
            {
                //ノードと値がマッチする対象の要素を抽出する
                IEnumerable<XElement> elements = from rootElement in children where rootElement.Name.LocalName == name select rootElement;
                // The comparison uses LocalName, so an element matches whatever its namespace.
                if (elements.Count() != 0)
                {
                    if (elems == null)
                    {
                        elems = new List<XElement>();
                    }

                    //抽出した要素を取得
                    IEnumerator<XElement> insertElemEnumerator = elements.GetEnumerator();
                    while (insertElemEnumerator.MoveNext())
                    {
                        elems.Add(insertElemEnumerator.Current);
                    }
                }
            }
            return true;
        }

        /// <summary>
        ///  処理チャートから指定した属性を削除する
        /// </summary>
        /// <param name="element">処理チャートから取得した要素</param>
        /// <param name="deleteAttrList">削除する属性情報リスト</param>
        /// <returns>結果 true:成功、 false:失敗</returns>
        public static bool deleteElementAttribute(XElement element, List<string> deleteAttrList)
        {
            //失敗
            if (element == null)
            {
                // A null element returns false. deleteAttrList is not checked and a null list
                // makes the loop throw, which is why every caller tests it first.
                return false;
            }

            //削除する属性情報リストから指定した属性を削除する
            foreach (string attr in deleteAttrList)
            {
                //削除対象のみ削除、それ以外はそのまま
                element.SetAttributeValue(attr, null);
            }
            // SetAttributeValue with null removes the attribute when present and does nothing
            // otherwise, so names missing from the element are harmless; only the element itself
            // is changed.
            return true;
        }

        /// <summary>
        ///  処理チャートから指定した属性を削除する
        /// </summary>
        /// <param name="parent">処理チャートから取得した要素</param>
        /// <param name="deleteAttrList">削除する属性情報リスト</param>
        /// <returns>結果 true:成功、 false:失敗</returns>
        public static bool deleteChildrenElementAttribute(XElement parent, List<string> deleteAttrList)
        {

            //失敗
            if (parent == null)
            {
                // A null parent returns false; parent itself keeps its attributes and only
                // elements below it change. deleteAttrList must not be null.
                return false;
            }

            //処理チャート直下配下の要素の属性を再帰して取得する
            foreach (XElement childElement in parent.Descendants())
            {
                // Descendants already reaches every depth, and the recursive call revisits each
                // child's subtree, so deeper elements are processed once per ancestor. Removing an
                // absent attribute does nothing, so the result matches a single pass. Only
                // attributes change, so the ongoing Descendants enumeration sees the same
                // elements.
                foreach (string attr in deleteAttrList)
                {
                    //削除対象のみ削除、それ以外はそのまま
                    childElement.SetAttributeValue(attr, null);

                    //要素下位の属性を削除する
                    deleteChildrenElementAttribute(childElement, deleteAttrList);
                }
            }
            return true;
        }
    }
}
