using System.Drawing;

namespace Ixdezo.Project.Properties;

/// <summary>The program's resources: its window icon (a blank placeholder).</summary>
internal static class Resources
{
    internal static Icon Icon => new Icon(typeof(Resources).Assembly.GetManifestResourceStream("Ixdezo.Project.Icon.ico"));
}
