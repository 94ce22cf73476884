/*
 * Swaps the application's theme resources. Setting language picks the font file name. Init then
 * strips merged dictionaries from Application.Current.Resources and merges font, theme-resource
 * and style dictionaries built from a BaseOem. The list is kept in a static field, so language
 * must be set before the Init that builds it. An Init with null re-adds the last list.
 */
using LocalTool.BaseINotify;
using LocalTool.Tools;
using System;
using System.Collections.Generic;
using System.Resources;
using System.Windows;

namespace LocalTool.ResourceDictionary
{
    public static class ThemesController
    {
        public enum Language
        {
            /// <summary>
            /// 汉字
            /// </summary>
            [Remark("Font-zh-CN")]
            CN = 0,

            /// <summary>
            /// 英语
            /// </summary>
            [Remark("Font-en-US")]
            US = 1
        }

        private static List<System.Windows.ResourceDictionary> resourceDictionaries;

        private static string languagevalue;
        private static Language _language;
        public static Language language
        {
            get
            {
                return _language;
            }
            set
            {
                _language = value;

                // CN maps to the Chinese font file; any other value, including an undefined cast,
                // falls back to English.
                switch (value)
                {
                    case Language.CN:
                        {
                            ThemesController.languagevalue = "Font-zh-CN.xaml";
                            break;
                        }
                    default:
                        {
                            ThemesController.languagevalue = "Font-en-US.xaml";
                            break;
                        }
                }
            }
        }

        public static void Init(BaseOem baseOem)
        {
            // Walks backwards so RemoveAt does not shift unvisited entries; dictionaries holding
            // the FrameResourceDictionaries key are kept.
            for (int i = Application.Current.Resources.MergedDictionaries.Count - 1; i >= 0; i--)
            {
                if (!Application.Current.Resources.MergedDictionaries[i].Contains("FrameResourceDictionaries"))
                {
                    Application.Current.Resources.MergedDictionaries.RemoveAt(i);
                }
            }
            if (baseOem != null)
            {
                resourceDictionaries = new List<System.Windows.ResourceDictionary>()
                {
                    new System.Windows.ResourceDictionary()
                    {
                        // Fonts is a bare prefix to the file name; if language was never set,
                        // languagevalue is null and the URI is Fonts alone.
                        Source=new Uri(baseOem.Fonts+ languagevalue, UriKind.Relative)
                    },
                    new System.Windows.ResourceDictionary()
                    {
                        Source=new Uri(baseOem.Themes_Resoures,UriKind.Relative)
                    },
                    new System.Windows.ResourceDictionary()
                    {
                        Source=new Uri(baseOem.Themes_Style,UriKind.Relative)
                    }
                };
            }
            // Null only when no call has yet had a non-null BaseOem; the stripped dictionaries
            // stay removed.
            if (resourceDictionaries == null)
            {
                return;
            }
            // Later merged dictionaries win on duplicate keys, so styles override theme resources,
            // which override fonts.
            foreach (var source in resourceDictionaries)
            {
                Application.Current.Resources.MergedDictionaries.Add(source);
            }       
        }
    }
}
