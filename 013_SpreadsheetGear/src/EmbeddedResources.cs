/*
 * Loads a fixed set of cursors and cut, copy and paste images from the assembly's manifest
 * resources once, in the static constructor, and keeps them in static readonly fields. Both
 * private loaders turn a short name into the full resource name through NamespacePrefix, open the
 * manifest stream and dispose it once the object is built. The internal GetImage overload lets
 * other code load any image under the "Images." folder, getting a new Image control on each call.
 */
using System.IO;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

internal class EmbeddedResources
{
  /// <summary>
  /// Each cursor field stays null if its load, or any load before it, throws.
  /// </summary>
  internal static readonly Cursor AutoFillCursor;
  internal static readonly Cursor CrossHairCursor;
  internal static readonly Cursor DownArrowCursor;
  internal static readonly Cursor RightArrowCursor;
  internal static readonly Cursor ResizeWECursor;
  internal static readonly Cursor ResizeNSCursor;
  internal static readonly Cursor UnhideWECursor;
  internal static readonly Cursor UnhideNSCursor;
  /// <summary>
  /// These are shared Image elements, and a WPF element can have only one visual parent, so each
  /// can appear in one place at a time.
  /// </summary>
  internal static readonly Image CutImage;
  internal static readonly Image CopyImage;
  internal static readonly Image PasteImage;
  static EmbeddedResources()
  {
    // Fields are assigned in order, so an exception skips every later assignment, and the empty
    // catch lets type initialization still succeed.
    try
    {
      Assembly assembly = typeof (EmbeddedResources).Assembly;
      EmbeddedResources.AutoFillCursor = EmbeddedResources.GetCursor(assembly, "Cursors.AutoFill.cur");
      EmbeddedResources.CrossHairCursor = EmbeddedResources.GetCursor(assembly, "Cursors.CrossHair.cur");
      EmbeddedResources.DownArrowCursor = EmbeddedResources.GetCursor(assembly, "Cursors.DownArrow.cur");
      EmbeddedResources.RightArrowCursor = EmbeddedResources.GetCursor(assembly, "Cursors.RightArrow.cur");
      EmbeddedResources.ResizeWECursor = EmbeddedResources.GetCursor(assembly, "Cursors.ResizeWE.cur");
      EmbeddedResources.ResizeNSCursor = EmbeddedResources.GetCursor(assembly, "Cursors.ResizeNS.cur");
      EmbeddedResources.UnhideWECursor = EmbeddedResources.GetCursor(assembly, "Cursors.UnhideWE.cur");
      EmbeddedResources.UnhideNSCursor = EmbeddedResources.GetCursor(assembly, "Cursors.UnhideNS.cur");
      EmbeddedResources.CutImage = EmbeddedResources.GetImage(assembly, "Images.editCut_Image.png");
      EmbeddedResources.CopyImage = EmbeddedResources.GetImage(assembly, "Images.editCopy_Image.png");
      EmbeddedResources.PasteImage = EmbeddedResources.GetImage(assembly, "Images.editPaste_Image.png");
    }
    catch
    {
    }
  }

  /// <summary>
  /// Example: GetImage("x.png") resolves to the assembly prefix plus ".Images.x.png", and each call
  /// decodes the resource again.
  /// </summary>
  internal static Image GetImage(string name)
  {
    return EmbeddedResources.GetImage(typeof (EmbeddedResources).Assembly, "Images." + name);
  }

  private static Cursor GetCursor(Assembly assembly, string name)
  {
    // The stream is only read inside the using block, so the Cursor must be built before the
    // stream is disposed.
    name = EmbeddedResources.NamespacePrefix(assembly, name);
    using (Stream manifestResourceStream = assembly.GetManifestResourceStream(name))
      return new Cursor(manifestResourceStream);
  }

  private static Image GetImage(Assembly assembly, string name)
  {
    name = EmbeddedResources.NamespacePrefix(assembly, name);
    // The stream is disposed on return, but BitmapImage's default cache option may decode lazily;
    // OnLoad makes EndInit read the image data while the stream is still open.
    using (Stream manifestResourceStream = assembly.GetManifestResourceStream(name))
    {
      // The bitmap is wrapped in a new Image element, so the caller gets a control ready to place
      // rather than a bare ImageSource.
      Image image = new Image();
      BitmapImage bitmapImage = new BitmapImage();
      bitmapImage.BeginInit();
      bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
      bitmapImage.StreamSource = manifestResourceStream;
      bitmapImage.EndInit();
      image.Source = (ImageSource) bitmapImage;
      return image;
    }
  }

  /// <summary>
  /// Example: a FullName of "Foo, Culture=neutral" with the name "Cursors.CrossHair.cur" gives
  /// "Foo.Cursors.CrossHair.cur".
  /// </summary>
  private static string NamespacePrefix(Assembly assembly, string name)
  {
    // The resource prefix is the assembly simple name: the text before the first comma of
    // FullName, after replacing "PribeRel" with "SpreadsheetGear". Resource names must be embedded
    // under that prefix.
    return assembly.FullName.Replace("PribeRel", "SpreadsheetGear").Split(',')[0] + "." + name;
  }
}
