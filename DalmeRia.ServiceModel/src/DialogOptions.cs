/*
 * Dialog placement options holding the bounds of the parent window.
 */
namespace DalmeRia.ServiceModel
{
    public class DialogOptions
    {
        public WindowBounds ParentBounds { get; set; }
    }
}
