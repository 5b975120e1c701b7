/*
 * Builds a popup that lists the current GridCloud's items and all saved grids. From it the user
 * can save, load and delete grids, drag items onto saved grids, and erase the cloud. The
 * constructor builds both lists and then loads the SavedGrids record from SqlStorage under MyTopic
 * without waiting for it, so _grids stays null until that load fills the lists. Each change to
 * saved grids writes the whole SavedGrids object back to the same topic. Loading or saving a grid
 * sets the cloud's Name and calls TempSave, which ties the cloud to that saved entry so later item
 * deletes re-save it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using jQueryApi;
using jQueryApi.UI;
using jQueryApi.UI.Interactions;
using jQueryApi.UI.Widgets;
using MagicWheel;
using ZendeNex;

namespace MagicWheel {
  public class GridEditor :MyPop {

    /// <summary>
    /// Injected once through PrefixFree.AddStyleOnce, keyed by the class's full name. The ids
    /// CurrentGrid and LoadGrid style the two lists, and the selected and dragover classes mark the
    /// loaded grid and a hovered drop target.
    /// </summary>
    const string Css =
@"
.gridCloudEditor {
    padding-top: 45px;
}
.gridCloudEditor .title {
    position: absolute;
    top: 3px;
    width: 100%;
    text-align: center;
    margin: 0;
    padding: 0;
    color: rgba(255, 255, 255, .85);
    background-color: transparent;
    font-family: arial;
}
.gridCloudEditor .button.weebly {
    position: relative;
    display: block;
    margin: 8px 0 8px 100px;
    width: 120px;
    padding: 3px 8px;
}
.gridCloudEditor .list {
    position: relative;
    display: block;
    margin: 8px 0 8px 100px;
}
.gridCloudEditor .label {
    font-family: arial;
    font-size: 1em;
    color: rgba(255, 255, 255, .5);
    white-space: nowrap;
}
.gridCloudEditor .disabled {
    opacity: .8;
    color: rgba(255, 255, 255, .65);
    background-color: rgba(255, 255, 255, .35);
}
.gridCloudEditor .disabled:hover {
    opacity: .8;
    color: rgba(255, 255, 255, .355);
    background-color: rgba(255, 255, 255, .35);
}
.gridListBox {
    width: 330px;
    height: 150px;
    background-color: transparent;
}
.gridListBox ul {
    height: 132px;
    margin: 0;
    padding: 0;
    overflow-y: auto;
    overflow-x: hidden;
}
.gridListBox li {
    padding: 0;
    margin: 0;
    height: 14px;
    color: rgba(255, 255, 255, .5);
    cursor: default;
    font-family: arial;
    overflow: hidden;
    white-space: nowrap;
    line-height: 1;
    font-size: 1em;
}
.gridListBox li span {
    display: inline-block;
    overflow: hidden;
    margin: 0;
    padding: 0;
    white-space: nowrap;
}
.gridListBox li span.text {
    left: 5px;
    width: 94%;
}
.gridListBox li:hover {
    color: rgba(255, 255, 255, .75);
}
.gridListBox li .count {
    position: relative;
    display: inline-block;
    top: -1px;
    line-height: 1;
    background: rgba(255, 0, 0, 0.78);
    border-radius: 12px;
    color: #FFF;
    font-size: 11px;
    margin: 1px 0 0 5px;
    padding: 0 3px 0 2px;
}
.gridListBox .gridDeletor {
    position: relative;
    top: 1px;
    color: rgba(240, 181, 181, 0.91);
    padding: 0 0 0 1px;
    float: right;
    text-decoration: none;
    font-weight: bold;
    font-size: .7em;
    font-family: 'times new roman';
    border: 1px solid transparent;
    line-height: 1;
}
.gridListBox .gridDeletor:hover {
    color: rgba(240, 181, 181, 1);
    border: 1px solid rgba(255, 255, 255, 0.61);
    border-radius: 12px;
    cursor: default;
}
div.gridEditDragItem {
    display: inline-block;
    padding: 0;
    margin: 0;
    height: 14px;
    color: rgba(255, 255, 255, .8);
    background-color: rgba(255, 255, 255, 0.21);
    font-family: arial;
    overflow: hidden;
    white-space: nowrap;
    line-height: 1;
    font-size: 1em;
}
#CurrentGrid li {
    background-color: rgba(255, 255, 255, 0.21);
    border-radius: 3px;
    padding: 0 5px 0 8px;
    margin: 1px 0;
}
#CurrentGrid li:hover {
    background-color: rgba(255, 255, 255, 0.31);
}
#LoadGrid li {
    background-color: rgba(70, 160, 70, 0.5);
    border-radius: 3px;
    padding: 0 5px 0 8px;
    margin: 1px 0;
}
#LoadGrid li.selected {
    background-color: rgba(160, 160, 70, 0.5);
}
#LoadGrid li:hover {
    background-color: rgba(70, 160, 70, 0.65);
}
#LoadGrid li.selected:hover {
    background-color: rgba(160, 160, 70, 0.65);
}
#LoadGrid li.dragover {
    background-color: rgba(70, 70, 160, 0.65);
}
.gridCloudEditor #Anonymous {
    position: absolute;
    bottom: 3px;
    margin: 0 20px;
    color: rgba(255, 194, 0, 0.84);
    font-style: italic;
    font-family: 'times new roman';
    text-align: center;
}
";

    /// <summary>
    /// Storage topic under which the whole SavedGrids object is loaded and saved in one piece.
    /// </summary>
    public const string MyTopic = "/PnxTools/Grids";

    /// <summary>
    /// Null until the load started by LoadGridsAw completes; the fill, save, drop and delete
    /// methods all read it.
    /// </summary>
    private SavedGrids _grids;
    private readonly GridCloud _cloud;
    private jQueryObject _ulGrids, _ulItems;

    public GridEditor(GridCloud cloud, jQueryObject initiatingBtn) :base(initiatingBtn, new Dictionary("left", 8, "width", 460, "height", 500)) {
      // A pop already open is only closed, and this one stays without an Element.
      if (Element == null) return;
      PrefixFree.AddStyleOnce(typeof(GridEditor).FullName, Css);
      _cloud = cloud;
      Element.AddClass("gridCloudEditor").Append("<h3 class='title'>my vision grids</h3>");
      // Keeps only the inner ul; FillGridItems fills the empty label.items beside it with the
      // grid's name.
      _ulItems = jQuery.FromHtml("<div id='CurrentGrid' class='list gridListBox'><label class='items'></label><ul></ul></div>").AppendTo(Element).Find("ul");
      jQuery.FromHtml("<button class='button weebly'>save this grid</button>").AppendTo(Element).On("click", DoSaveGrid);
      _ulGrids = jQuery.FromHtml("<div id='LoadGrid' class='list gridListBox'><label class='label'>saved grids (drop items here)</label><ul></ul></div>").AppendTo(Element).Find("ul");
      jQuery.FromHtml("<button class='button weebly'>erase the cloud</button>").AppendTo(Element).On("click", DoEraseCloud);
      // Anonymous visitors share one saved record, because Uid falls back to a fixed value.
      if (!Snsb.IsPxUser) jQuery.FromHtml("<div id='Anonymous'>Not signed in: your grids are saved for anyone who is not signed in.</div>").AppendTo(Element);
      // Runs the load on Await.AsyncAw, so the constructor returns before either list is filled.
      LoadGridsAw(Await.AsyncAw);
    }

    /// <summary>
    /// Signed-in users are keyed by MasterId, others by the FbApi id, and then by the literal
    /// anonymous when that id is null.
    /// </summary>
    protected string Uid => Snsb.IsPxUser ? Snsb.MasterId : FbApi.Id ?? "anonymous";

    /// <summary>
    /// Wraps the element with the jQuery of the window that owns its document (defaultView, or
    /// parentWindow in older IE), so plugins run in that frame's jQuery.
    /// </summary>
    private jQueryObject Jq(jQueryObject el) {
      return (jQueryObject)Script.Literal("({0}.defaultView || {0}.parentWindow).jQuery({1})", el[0].OwnerDocument, el[0]);
    }

    /// <summary>
    /// Rebuilds the current-grid list from _cloud.CloudItems. Each item gets a delete link and
    /// becomes draggable within the popup, using a helper that shows its text.
    /// </summary>
    private void FillGridItems(jQueryObject ul) {
      ul.Empty();
      // The heading shows the cloud's name, or (unnamed) when it has none.
      jQuery.Select("label.items", ul.Parent()).Empty().Append(jQuery.FromHtml("<label class='label'/>").Text(string.Format(@"items in current grid ""{0}""", _cloud.Name ?? "(unnamed)")));
      foreach (var s in _cloud.CloudItems) {
        // The markup puts the title inside a single-quoted attribute, so single quotes are
        // stripped from it; the visible text goes through Text, which escapes it.
        var li = jQuery.FromHtml("<li title='" + s.Replace("'", "") + "'/>").AppendTo(ul).Html(jQuery.FromHtml("<span class='text'/>").Text(s));
        jQuery.FromHtml("<a href='javascript:;' class='gridDeletor' title='delete this item'>✕</a>").PrependTo(li).On("click.gce", CxDeleteItem(s));
        ((DraggableObject)Snsb.JQTop(li)).Draggable(new DraggableOptions("appendTo", Element, "containment", Element, "helper", CxDragItem(li, s)));
      }
    }

    /// <summary>
    /// Rebuilds the saved-grid list. Each row shows its name and item count, loads its grid on
    /// click, deletes it through the ✕ link, is marked selected when it matches the cloud's name,
    /// and accepts dropped items.
    /// </summary>
    private void FillGridsList(jQueryObject ul) {
      ul.Empty();
      foreach (var kv in _grids.grids) {
        // The grid name is stored as data so OnDrop can tell which grid an item landed on.
        var li = jQuery.FromHtml("<li title='load this grid'/>").AppendTo(ul).Html(jQuery.FromHtml("<span class='text'/>").Text(kv.Key).Append("<span class='count'>" + kv.Value.items.Count + "</span>")).On("click.gce", CxLoadGrid(kv.Key)).Data("name", kv.Key);
        jQuery.FromHtml("<a href='javascript:;' class='gridDeletor' title='delete this grid'>✕</a>").PrependTo(li).On("click.gce", CxDeleteGrid(kv.Key));
        if (kv.Key == _cloud.Name) li.AddClass("selected");
        ((DroppableObject) Snsb.JQTop(li)).Droppable(new DroppableOptions(
          "hoverClass", "dragover",
          "drop", new jQueryUIEventHandler<DropEvent>(OnDrop))
        );
      }
    }

    /// <summary>
    /// Returns a handler that captures the name n, so each row loads its own grid.
    /// </summary>
    private jQueryEventHandler CxLoadGrid(string n) {
      return (e) => {
        Snsb.CancelEvent(e);
        DoLoadGrid(n);
      };
    }

    private jQueryEventHandler CxDeleteGrid(string n) {
      return (e) => {
        Snsb.CancelEvent(e);
        // AskDelete asks for confirmation next to the clicked link; the grid is deleted only in
        // its callback.
        new AskDelete(jQuery.FromElement(e.Target), Element, () => DoDeleteGrid(n));
      };
    }

    private jQueryEventHandler CxDeleteItem(string n) {
      return (e) => {
        Snsb.CancelEvent(e);
        new AskDelete(jQuery.FromElement(e.Target), Element, delegate {
          _cloud.CloudItems.Remove(n);
          _cloud.Refresh();
          FillGridItems(jQuery.Select("#CurrentGrid ul", MyBody));
          // A named cloud is re-saved under its existing name without a prompt; an unnamed cloud
          // is not saved.
          if (!string.IsNullOrEmpty(_cloud.Name)) SaveGrid();
        });
      };
    }

    private Func<jQueryObject> CxDragItem(jQueryObject li, string n) {
      // The drag helper takes the source row's width, so the text keeps the same layout while
      // dragged.
      return () => jQuery.FromHtml("<div class='gridEditDragItem'/>").Text(n).CSS(new Dictionary("width", li.GetWidth()));
    }

    /// <summary>
    /// Reads the target row's name data and the dragged row's span.text. A duplicate is not added:
    /// dropping calm on a grid that already holds calm leaves its items unchanged, but the grids
    /// are still saved and the list redrawn.
    /// </summary>
    private void OnDrop(jQueryEvent e, DropEvent ui) {
      var name = (string)jQuery.FromElement(e.Target).GetDataValue("name");
      // A drop target without name data is ignored.
      if (name != null) {
        var item = ui.Draggable.Find("span.text").GetText();
        Inform.Debug("dropped : adding '{0}' to '{1}'", item, name);
        if (!_grids.grids[name].items.Contains(item)) _grids.grids[name].items.Add(item);
        SaveAllGrids();
        FillGridsList(_ulGrids);
      }
    }

    private void DoEraseCloud(jQueryEvent e) {
      // The popup closes before the cloud erases itself.
      Close();
      _cloud.DoOnErase(e);
    }

    /// <summary>
    /// Uses the cloud's name, or prompts for one. A cancelled or empty prompt returns false and
    /// saves nothing; otherwise the grid replaces any entry of the same name, and uid is set only
    /// the first time.
    /// </summary>
    private bool SaveGrid() {
      var name = _cloud.Name ?? Script.Prompt("Name for this grid?");
      if (!string.IsNullOrEmpty(name)) {
        var grid = new SavedGrid();
        grid.name = name;
        // Builds a new list with jQuery.Extend, so the saved grid does not share the cloud's list
        // object.
        grid.items = (List<string>)jQuery.Extend(new List<string>(), _cloud.CloudItems);
        _grids.grids[name] = grid;
        _grids.uid = _grids.uid ?? Uid;
        SqlStorage.SaveTopic(MyTopic, _grids);
        _cloud.Name = name;
        _cloud.TempSave();
        return true;
      } else return false;
    }

    /// <summary>
    /// Queues the topic load, then a step that stores the result and fills both lists; the chain is
    /// committed to the parent awp.
    /// </summary>
    public void LoadGridsAw(Await awp) {
      new Await()
        .AddAw(SqlStorage.LoadTopicAw, MyTopic, typeof(SavedGrids))
        .AddDx(delegate (Await aw) {
          _grids = (SavedGrids)aw.Result;
          FillGridItems(_ulItems);
          FillGridsList(_ulGrids);
        })
        .Commit(awp);
    }

    private void SaveAllGrids() {
      SqlStorage.SaveTopic(MyTopic, _grids);
    }

    private void DoSaveGrid(jQueryEvent e) {
      // The popup closes only when a grid was actually saved.
      if (SaveGrid()) Close();
    }

    /// <summary>
    /// Installs the saved items into the cloud, redraws it, and adopts the key as its name, so
    /// later saves overwrite this entry.
    /// </summary>
    private void DoLoadGrid(string key) {
      if (_grids.grids.ContainsKey(key)) {
        _cloud.InstallItems(_grids.grids[key].items);
        _cloud.Refresh();
        _cloud.Name = key;
        _cloud.TempSave();
      } else {
        Script.Literal("debugger");
      }
    }

    /// <summary>
    /// Removes the grid, saves and redraws the list; if it was the loaded grid, the cloud is erased
    /// as well.
    /// </summary>
    private void DoDeleteGrid(string key) {
      if (_grids.grids.ContainsKey(key)) {
        _grids.grids.Remove(key);
        SaveAllGrids();
        FillGridsList(jQuery.Select("#LoadGrid ul", MyBody));
        if (_cloud.Name == key) _cloud.DoOnErase();
      } else {
        Script.Literal("debugger");
      }
    }
  }
}
