/*
 * Holds every saved grid keyed by grid name, plus the user id stamped on the first save.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using jQueryApi;
using jQueryApi.UI;
using jQueryApi.UI.Interactions;
using jQueryApi.UI.Widgets;

namespace MagicWheel {
  public sealed class SavedGrids {
    public string uid;

    public Dictionary<string, SavedGrid> grids = new Dictionary();
  }
}
