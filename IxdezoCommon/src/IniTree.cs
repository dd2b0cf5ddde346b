using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Ixdezo.Common;

/// <summary>
/// The name of a section of a case file. Run names become sections too, through the explicit
/// conversion from string.
/// </summary>
public class Section
{
    public Section(string name)
    {
        Name = name;
    }

    public string Name { get; }

    public static explicit operator Section(string name) => new Section(name);

    public override string ToString() => Name;
}

/// <summary>The RUNS section: its subsections are the runs, one per run name.</summary>
public sealed class RunsSection : Section
{
    internal RunsSection(string name) : base(name)
    {
    }
}

/// <summary>
/// The tree under RUNS. A run is looked up by its name as a string or as a Section; both give the
/// run's subtree.
/// </summary>
public sealed class RunsTree : IniTree
{
    public new IniTree this[string run] => this[(Section)run];
}

/// <summary>
/// A nested section/key tree, read from and written to a case file. Each section holds string
/// values by key and subsections by name; a subsection is made when it is first asked for.
/// In the file a section is a header of its path, e.g. [RUNS\Run 1\RUN], followed by key=value lines.
/// </summary>
public class IniTree
{
    const char PathSeparator = '\\';

    Dictionary<string, string> _values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
    Dictionary<string, IniTree> _sections = new Dictionary<string, IniTree>(StringComparer.OrdinalIgnoreCase);

    public IniTree this[Section section] => GetSection(section.Name, () => new IniTree());

    public RunsTree this[RunsSection section] => (RunsTree)GetSection(section.Name, () => new RunsTree());

    /// <summary>The value of key, or null when the section holds none.</summary>
    public string this[string key] => _values.TryGetValue(key, out var value) ? value : null;

    /// <summary>The keys of this section's values.</summary>
    public ICollection<string> Keys => _values.Keys;

    /// <summary>The values and subsections this section holds.</summary>
    public int Count => _values.Count + _sections.Count;

    internal bool HasValue(string key) => _values.ContainsKey(key);

    internal ICollection<string> SectionNames => _sections.Keys;

    IniTree GetSection(string name, Func<IniTree> create)
    {
        if (!_sections.TryGetValue(name, out var tree))
        {
            tree = create();
            _sections.Add(name, tree);
        }
        return tree;
    }

    public void SetValue(string key, string value)
    {
        _values[key] = value;
    }

    public void Remove(Section section)
    {
        _sections.Remove(section.Name);
    }

    public void Add(Section section, IniTree tree)
    {
        _sections.Add(section.Name, tree);
    }

    /// <summary>A deep copy: changes to the copy leave this tree untouched.</summary>
    public IniTree Clone()
    {
        var copy = (IniTree)MemberwiseClone();
        copy._values = new Dictionary<string, string>(_values, StringComparer.OrdinalIgnoreCase);
        copy._sections = _sections.ToDictionary(s => s.Key, s => s.Value.Clone(), StringComparer.OrdinalIgnoreCase);
        return copy;
    }

    public static IniTree Load(string fileName)
    {
        var root = new IniTree();
        IniTree current = root;
        foreach (var rawLine in File.ReadAllLines(fileName, Encoding.UTF8))
        {
            string line = rawLine.Trim();
            if (line.Length == 0 || line[0] == ';')
                continue;
            if (line[0] == '[' && line[line.Length - 1] == ']')
            {
                current = root;
                foreach (string name in line.Substring(1, line.Length - 2).Split(PathSeparator))
                {
                    current = name == Constants.RUNS_SEC.Name ? current[Constants.RUNS_SEC] : current[(Section)name];
                }
            }
            else
            {
                int equals = line.IndexOf('=');
                if (equals > 0)
                    current.SetValue(line.Substring(0, equals), line.Substring(equals + 1));
            }
        }
        return root;
    }

    public void Save(string fileName)
    {
        var text = new StringBuilder();
        Write(text, null);
        File.WriteAllText(fileName, text.ToString(), new UTF8Encoding(false));
    }

    void Write(StringBuilder text, string path)
    {
        if (path != null && _values.Count > 0)
        {
            text.Append('[').Append(path).AppendLine("]");
            foreach (var value in _values)
                text.Append(value.Key).Append('=').AppendLine(value.Value);
            text.AppendLine();
        }
        foreach (var section in _sections)
            section.Value.Write(text, path == null ? section.Key : path + PathSeparator + section.Key);
    }
}
