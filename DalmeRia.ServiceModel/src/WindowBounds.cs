/*
 * Window position and size in integers, used as a dialog's parent bounds.
 */
namespace DalmeRia.ServiceModel
{
    public class WindowBounds
    {
        public int X { get; set; }
        public int Y { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
    }
}
