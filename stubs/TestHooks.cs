// Test entry points: they call the library pieces that nothing in the program calls yet
// (Dialog.Aw options no caller passes, AskOk, AskOkCancel, GearWorks, MyPopBtn opening a MyPop, WheelExport.DeepUrl).
// Each callback pushes its name onto window.hookLog.
using System.Collections.Generic;
using System.Html;
using System.Runtime.InteropServices.JavaScript;
using jQueryApi;
using jQueryApi.UI;
using MagicWheel;
using ZendeNex;

public static partial class TestHooks
{
    static Action Log(string s) => () => Script.Literal("(window.hookLog = window.hookLog || []).push({0})", s);

    [JSExport] public static void Dialog(bool warn, bool noOk) => new Await()
        .AddDl(aw => ZendeNex.Dialog.Aw(aw, jQuery.FromHtml("<div>Sure?</div>"), new PnxDialogOptions(
            "buttons", new List<Dictionary> { new Dictionary("text", "mine", "click", (jQueryEventHandler)(e => Log("mine")())) },
            "cancelBtn", true, "cancelFace", "nope", "cancelFn", Log("cancel"), "okFn", Log("ok"),
            "warn", warn, "noOkBtn", noOk, "onClose", Log("close"))))
        .AddDx(aw => Log("went on")()).Commit();

    [JSExport] public static void AskOk(string text) => new AskOk(text, null, Log("ok"));
    [JSExport] public static void AskOkCancel(string text, string cover) =>
        new AskOkCancel(text, jQuery.Select(cover), Log("ok"), Log("cancel"));

    [JSExport] public static void PutGear(string id, string url, int width) => GearWorks.PutGear(id, url, width);
    [JSExport] public static void RotateGear(string selector, int ms) => GearWorks.RotateGear(jQuery.Select(selector), ms);
    [JSExport] public static void PopBtn(string host, string face) => new MyPopBtn(new MyPopBtnOptions(
        "host", jQuery.Select(host), "face", face,
        "position", new PositionOptions("my", "left top", "at", "right top", "of", jQuery.Select(host)),
        "click", (jQueryEventHandler)(e => new MyPop(jQuery.FromElement(e.Target), new Dictionary("left", 8, "width", 300, "height", 200)))));
    [JSExport] public static string DeepUrl(string url) => WheelExport.DeepUrl(url, Window.Self);
}
