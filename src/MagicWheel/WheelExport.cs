/*
 * Returns the given URL unchanged; the window argument is not read.
 */
using System.Runtime.CompilerServices;
using System.Html;
using jQueryApi;
using jQueryApi.UI;
using MagicWheel;
using ZendeNex;

namespace MagicWheel {
  public class WheelExport {

    public static string DeepUrl(string url, WindowInstance window) {
      return url;
    }
  }
}
