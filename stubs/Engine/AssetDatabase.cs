// Stand-in for the Unity editor: UnityEditor.AssetDatabase, reading the text asset files under Assets/.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityEditor
{
    public static class AssetDatabase
    {
        /// The asset at path (relative to the current directory), or null for a missing or broken file.
        public static T LoadAssetAtPath<T>(string path) where T : Object
        {
            if (!File.Exists(path)) return null;
            Object o;
            try
            {
                switch (Path.GetExtension(path).ToLowerInvariant())
                {
                    // Prefabs use this stub's own one-line-per-object text format (see Prefab),
                    // not the YAML in which Unity serializes prefabs.
                    case ".prefab": o = Prefab(File.ReadAllLines(path)); break;
                    // Assets use this stub's own format of a class name followed by field=value
                    // lines (see Asset), not Unity's serialized YAML.
                    case ".asset": o = Asset(File.ReadAllLines(path)); break;
                    case ".json": case ".txt": o = new TextAsset { text = File.ReadAllText(path) }; break;
                    // A .png gives a new empty Sprite with no texture in this stub, unlike Unity,
                    // which returns the imported image.
                    case ".png": o = new Sprite(); break;
                    // Audio files give an empty AudioClip with no sound data in this stub, where
                    // Unity returns the imported clip.
                    case ".wav": case ".mp3": o = new AudioClip(); break;
                    default: return null;
                }
            }
            catch (Exception e)
            {
                Debug.LogError("Cannot load " + path + ": " + e.Message);
                return null;
            }
            o.name = Path.GetFileNameWithoutExtension(path);
            if (o is GameObject g && typeof(Component).IsAssignableFrom(typeof(T))) return g.GetComponent(typeof(T)) as T;
            return o as T;
        }

        /// One line an object: `path[!] [Component [member=value ...]]...`; `.` is the root, `!` starts it inactive.
        static GameObject Prefab(string[] lines)
        {
            var root = new GameObject("", true, true);
            foreach (var line in lines)
            {
                var tokens = Tokens(line);
                if (tokens.Count == 0) continue;
                string path = tokens[0].TrimEnd('!');
                GameObject g = root;
                if (path != ".")
                    foreach (var part in path.Split('/'))
                    {
                        var t = g.transform.Find(part);
                        if (t == null)
                        {
                            t = new GameObject(part, true, true).transform;
                            t.Link(g.transform);
                        }
                        g = t.gameObject;
                    }
                if (tokens[0].EndsWith("!")) g.active = false;
                Component c = null;
                foreach (var token in tokens.GetRange(1, tokens.Count - 1))
                {
                    int eq = token.IndexOf('=');
                    if (eq >= 0) Set(c, token.Substring(0, eq), token.Substring(eq + 1));
                    else c = g.AddComponent(FindType(token) ?? throw new TypeLoadException("no component " + token));
                }
            }
            return root;
        }

        /// First line the full class name; then `field=value` lines.
        static Object Asset(string[] lines)
        {
            var type = FindType(lines[0].Trim()) ?? throw new TypeLoadException("no asset class " + lines[0]);
            var o = (Object)Activator.CreateInstance(type, true);
            for (int i = 1; i < lines.Length; i++)
            {
                int eq = lines[i].IndexOf('=');
                if (eq > 0) Set(o, lines[i].Substring(0, eq).Trim(), lines[i].Substring(eq + 1).Trim());
            }
            return o;
        }

        /// Splits at white space outside double quotes; the quotes are dropped.
        static List<string> Tokens(string line)
        {
            var r = new List<string>();
            var sb = new StringBuilder();
            bool quoted = false, any = false;
            foreach (char ch in line)
            {
                if (ch == '"') quoted = !quoted;
                else if (char.IsWhiteSpace(ch) && !quoted)
                {
                    if (any) r.Add(sb.ToString());
                    sb.Clear();
                    any = false;
                    continue;
                }
                else sb.Append(ch);
                any = true;
            }
            if (any) r.Add(sb.ToString());
            return r;
        }

        /// A class of UnityEngine or UnityEngine.UI by its name, else by its full name in the loaded assemblies.
        static Type FindType(string name)
        {
            var t = typeof(Object).Assembly.GetType("UnityEngine." + name) ?? typeof(Object).Assembly.GetType("UnityEngine.UI." + name);
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
                t ??= a.GetType(name);
            return t;
        }

        /// Sets a public or [SerializeField] field, or a public settable property.
        static void Set(object o, string member, string value)
        {
            const BindingFlags flags = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            for (Type t = o?.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(member, flags);
                if (f != null && (f.IsPublic || f.IsDefined(typeof(SerializeField))))
                {
                    f.SetValue(o, Parse(value, f.FieldType));
                    return;
                }
                var p = t.GetProperty(member, flags);
                if (p != null && p.SetMethod != null && p.SetMethod.IsPublic)
                {
                    p.SetValue(o, Parse(value, p.PropertyType));
                    return;
                }
            }
            throw new MissingMemberException(o?.GetType().FullName ?? "(no component)", member);
        }

        /// string, number, bool, enum, `x,y` / `x,y,z` vectors, and comma-separated arrays of these.
        static object Parse(string v, Type t)
        {
            if (t == typeof(string)) return v;
            if (t.IsEnum) return Enum.Parse(t, v, true);
            if (t.IsArray)
            {
                var parts = v.Length == 0 ? new string[0] : v.Split(',');
                var a = Array.CreateInstance(t.GetElementType(), parts.Length);
                for (int i = 0; i < parts.Length; i++) a.SetValue(Parse(parts[i].Trim(), t.GetElementType()), i);
                return a;
            }
            if (t == typeof(Vector2) || t == typeof(Vector3))
            {
                var f = Array.ConvertAll(v.Split(','), s => float.Parse(s, CultureInfo.InvariantCulture));
                var v3 = new Vector3(f[0], f[1], f.Length > 2 ? f[2] : 0);
                return t == typeof(Vector2) ? (object)(Vector2)v3 : v3;
            }
            return Convert.ChangeType(v, t, CultureInfo.InvariantCulture);
        }
    }
}
