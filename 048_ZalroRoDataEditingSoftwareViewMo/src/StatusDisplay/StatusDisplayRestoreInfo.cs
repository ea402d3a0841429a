/*
 * A saved per-device user setting: the selected status subgroup number and the user custom status
 * list.
 */
using System.Collections.Generic;

namespace ZalroRo.DataEditingSoftware.ViewModels.StatusDisplay
{
    public class StatusDisplayRestoreInfo
    {
        public StatusDisplayRestoreKey Key { get; set; }
        public int GroupNo { get; set; }
        public List<string> UserCustomList { get; set; }
    }
}
