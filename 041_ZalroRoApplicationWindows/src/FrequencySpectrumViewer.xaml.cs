/*
 * Gives a parameterless frequency spectrum window whose two base arguments are null.
 */
namespace ZalroRo.Application.Windows
{
    public class FrequencySpectrumViewer : FrequencySpectrumWindow
    {
        public FrequencySpectrumViewer() : base(null, null)
        {
        }
    }
}
