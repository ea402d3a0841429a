/*
 * Holds an internal class whose only member is an empty parameterless constructor.
 */
namespace ZalroRo.Common.Mvvm.Interactivity
{
    using Microsoft.Practices.Prism.Interactivity.InteractionRequest;

    class SelectFileConfirmation 
    {
        public SelectFileConfirmation()
        {
            
        }
    }
}
