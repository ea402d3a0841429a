/*
 * Applies a show/hide settings file to a window when an interaction request fires. Each Control
 * element names a logical-tree element and gives a Visibility value, and each matching element
 * takes that value. The request's Confirmation context reports whether the file was read through
 * without an exception, and the request's callback is then invoked.
 */
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using System;
using System.Windows;
using System.Windows.Interactivity;
using System.Xml;
using ZalroRo.Application.Xml;
using ZalroRo.Common.Xml;

namespace ZalroRo.Application.Windows.View.Actions
{
    /// <summary>
    /// 表示非表示設定ファイル反映アクションです。
    /// FilePathのファイルのControl要素（name, visibility）を対象ウィンドウの要素に反映し、
    /// ファイルを読めた場合に確認結果をtrueにして通知元に返します。
    /// </summary>
    public class VisibilityFileReflectAction : TriggerAction<FrameworkElement>
    {
        /// <summary>
        /// 表示非表示設定ファイルのパスのプロパティです。
        /// </summary>
        public static readonly DependencyProperty FilePathProperty =
            DependencyProperty.Register("FilePath", typeof(string), typeof(VisibilityFileReflectAction), new PropertyMetadata(null));

        /// <summary>
        /// 表示非表示設定ファイルのパスを取得または設定します。
        /// </summary>
        public string FilePath
        {
            get { return (string)GetValue(FilePathProperty); }
            set { SetValue(FilePathProperty, value); }
        }

        /// <summary>
        /// 表示非表示設定を反映します。
        /// </summary>
        protected override void Invoke(object parameter)
        {
            var e = (InteractionRequestedEventArgs)parameter;
            var confirmation = (Confirmation)e.Context;
            try
            {
                // Any exception while loading or walking the file lands in the catch below, but
                // elements already changed by earlier entries keep their new visibility.
                foreach (XmlNode node in XmlDocuments.GetXmlDocument(FilePath).GetElementsByTagName("Control"))
                {
                    var element = LogicalTreeHelper.FindLogicalNode(AssociatedObject, LanguageXmlSettings.getTranslatedValue(node.Attributes["name"])) as UIElement;
                    Visibility visibility;
                    // An entry is skipped silently if its name matches no UIElement or if
                    // Enum.TryParse rejects its visibility text; for example "Collapsed" parses
                    // but "Hide" does not.
                    if (element != null && Enum.TryParse(LanguageXmlSettings.getTranslatedValue(node.Attributes["visibility"]), out visibility))
                    {
                        element.Visibility = visibility;
                    }
                }
                confirmation.Confirmed = true;
            }
            catch (Exception ex)
            {
                Logger.ErrorException(0, ex);
                confirmation.Confirmed = false;
            }
            // The callback runs after both the success path and the exception path, so the
            // requester gets Confirmed either way.
            e.Callback();
        }
    }
}
