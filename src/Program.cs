using System.Html;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

/// <summary>
/// The start: loads the JavaScript half of the interop, then runs the static constructors that
/// Script# ran when the script loaded.
/// </summary>
public static class Program
{
    public static async Task Main()
    {
        await JsBridge.Load();
        RuntimeHelpers.RunClassConstructor(typeof(MagicWheel.Main).TypeHandle);
        RuntimeHelpers.RunClassConstructor(typeof(MagicWheel.My).TypeHandle);
        RuntimeHelpers.RunClassConstructor(typeof(MagicWheel.Snapshot).TypeHandle);
        RuntimeHelpers.RunClassConstructor(typeof(ZendeNex.Surface).TypeHandle);
    }
}
