using Foundation;
using ObjCRuntime;
using UIKit;
namespace Stereomonoizer
{
    // This class simply serves as a pass-through to the Microsoft MAUI bridge/backend framework
    public class Program
    {
        /// <summary>
        /// Passing null for the principal class lets UIKit use the default UIApplication;
        /// AppDelegate handles startup.
        /// </summary>
        static void Main(string[] args) => UIApplication.Main(args, null, typeof(AppDelegate));
    }
}
