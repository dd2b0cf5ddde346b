/*
 * Declares, without implementing, a panel contract: open state, name, scroll offsets, routed-event
 * handler swapping, IMenuItem creation and lookup, and viewport sizing.
 */
using System.Windows;

#nullable disable
internal interface IScrollablePanel {
  bool IsOpen { get; set; }

  string Name { get; set; }

  double HorizontalOffset { get; set; }

  double VerticalOffset { get; set; }

  void ReplaceHandler(RoutedEventHandler oldHandler, RoutedEventHandler newHandler);

  void Attach(object target);

  void AddItems(IMenuItem[] items);

  IMenuItem Subscribe(MenuItemKind kind, RoutedEventHandler handler);

  IMenuItem Resolve(object key);

  IMenuItem GetContent();

  Size MeasureViewport();
}
