/*
 * Extends Prism's Confirmation with serial number, creation date and version strings for a
 * confirmation request to carry.
 */
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;

namespace ZalroRo.Application.Windows.ViewModel
{
    /// <summary>
    /// ConfirmationViewModel（確認モデル）を表します。
    /// </summary>
    internal class UserParameterConfirmation : Confirmation
    {
        public string SerialNumber { get; set; }
        public string CreateDate { get; set; }
        public string Version { get; set; }
    }
}
