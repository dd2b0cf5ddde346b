/*
 * Keeps a most-recent-first list of file paths, capped at a maximum count, and mirrors it as
 * entries in a parent drop-down menu. Every change marks the list dirty and trims it. UpdateMenu
 * rebuilds the entries only when the list is dirty, then sets their enabled state. Each entry goes
 * just above the parent menu's last two items, and every click reaches the shared handler with the
 * path in the item's Tag.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows.Forms;

class RecentFilesMenu {
  private EventHandler clickHandler;
  private ToolStripMenuItem parentMenu;
  private List<ToolStripItem> menuItems;
  private StringCollection recentFiles;
  private int maxCount;
  private bool isDirty;

  internal RecentFilesMenu(EventHandler clickHandler, ToolStripMenuItem parentMenu) {
    this.clickHandler = clickHandler;
    this.parentMenu = parentMenu;
    // Defaults to 8 until Load or SetMaxCount changes it.
    this.maxCount = 8;
    this.menuItems = new List<ToolStripItem>(this.maxCount);
    return;
  }

  /// <summary>
  /// Keeps a reference to the caller's collection rather than a copy, so trimming also removes
  /// entries the caller can see.
  /// </summary>
  internal void Load(StringCollection recentFiles, int maxCount) {
    this.recentFiles = recentFiles;
    this.maxCount = maxCount;
    this.MarkDirtyAndTrim();
    return;
  }

  internal StringCollection RecentFiles() {
    return this.recentFiles;
  }

  internal int RecentCount() {
    if (!this.HasRecentFiles()) {
      return 0;
    }
    return this.RecentFiles().Count;
  }

  internal bool HasRecentFiles() {
    return (this.RecentFiles() != null);
  }

  internal int MaxCount() {
    return this.maxCount;
  }

  internal void SetMaxCount(int maxCount) {
    if (this.maxCount != maxCount) {
      this.maxCount = maxCount;
      this.MarkDirtyAndTrim();
    }
    return;
  }

  internal void AddRecentFile(string path) {
    if (!this.HasRecentFiles()) {
      this.recentFiles = new StringCollection();
    }
    // Removing first means a re-added path moves to the front instead of appearing twice: adding b
    // to [a,b,c] gives [b,a,c].
    this.RecentFiles().Remove(path);
    this.RecentFiles().Insert(0, path);
    this.MarkDirtyAndTrim();
    return;
  }

  internal void RemoveRecentFile(string path) {
    if (this.HasRecentFiles()) {
      this.RecentFiles().Remove(path);
      this.MarkDirtyAndTrim();
    }
    return;
  }

  internal void UpdateMenu(bool enabled) {
    if (this.isDirty) {
      for (int i = 0; i < this.menuItems.Count; i = i + 1) {
        ToolStripItem item = this.menuItems[i];
        this.parentMenu.DropDownItems.Remove(item);
      }
      this.menuItems.Clear();
      if (this.RecentCount() > 0) {
        this.InsertItem(new ToolStripSeparator());
      }
      for (int index = 0; index < this.RecentCount(); index = index + 1) {
        ToolStripMenuItem menuItem = new ToolStripMenuItem();
        string path = this.RecentFiles()[index];
        menuItem.Tag = path;
        // The leading & makes the number the access key; index 0 yields "&1 " followed by the
        // path.
        menuItem.Text = "&" + (index + 1) + " " + path;
        menuItem.Click += this.clickHandler;
        this.InsertItem(menuItem);
      }
      this.isDirty = false;
    }
    // Enabled is applied on every call, even when nothing was rebuilt.
    for (int i = 0; i < this.menuItems.Count; i = i + 1) {
      this.menuItems[i].Enabled = enabled;
    }
    return;
  }

  private void InsertItem(ToolStripItem item) {
    this.menuItems.Add(item);
    // Inserting at Count - 2 keeps the parent's final two items last, and the items added keep
    // their order. The parent needs at least two items.
    int position = this.parentMenu.DropDownItems.Count - 2;
    this.parentMenu.DropDownItems.Insert(position, item);
    return;
  }

  private void MarkDirtyAndTrim() {
    this.isDirty = true;
    // Removes from the end, where the oldest paths are, until the count fits. With a maximum of 0
    // the list empties.
    while (this.RecentCount() > this.MaxCount()) {
      this.RecentFiles().RemoveAt(this.RecentCount() - 1);
    }
    return;
  }
}
