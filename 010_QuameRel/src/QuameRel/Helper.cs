/*
 * Supplies message box captions, each fetched from the shared translator with a lookup key and a
 * default text, plus an application icon that is always null. The getters run on every access and
 * cache nothing, so a caption reflects the translator at the moment it is read.
 */
using System.Drawing;

namespace QuameRel
{
    internal class Helper
    {
        public static Icon ApplicationIcon { get => null; }

        public static string MsgBoxError
        {
            get
            {
                return WordMailMerge.SettingsController.Translator.TranslateString("msgboxheaderdcperror", "Documents Core Pack ERROR");
            }
        }

        public static string MsgBoxQuestion
        {
            get
            {
                return WordMailMerge.SettingsController.Translator.TranslateString("msgboxheaderdcpquestion", "Documents Core Pack Question");
            }
        }

        public static string MsgBoxInformation
        {
            get
            {
                return WordMailMerge.SettingsController.Translator.TranslateString("msgboxheaderdcpinformation", "Documents Core Pack Information");
            }
        }

        public static string MsgBoxWarning
        {
            get
            {
                return WordMailMerge.SettingsController.Translator.TranslateString("msgboxheaderdcpwarning", "Documents Core Pack Warning");
            }
        }

        public static string DPMsgBoxError
        {
            get
            {
                // Data provider errors get their own key, separate from the general error caption.
                return WordMailMerge.SettingsController.Translator.TranslateString("msgboxheaderdcpdperror", "Documents Core Pack Dataprovider ERROR");
            }
        }
    }
}
