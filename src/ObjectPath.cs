/*
 * Wraps a file-system path as an entry for a file dialog list, holding its name, a shortened
 * display string, favorite, selection and anchor flags, and whether it exists as a file or
 * directory. The constructor sets the path, derives the name and display text through ChangePath,
 * then checks the disk once with CheckExists. The static GetFiles overloads turn a directory
 * listing into new instances, so each listed entry is checked when it is created. The glyph
 * properties turn the flags into single characters for display.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace DialogForWPF
{
    class ObjectPath
    {

        string path = "";
        string name = "";
        string display_str = "";
        /// <summary>
        /// Starts true and stays true for a path that does not exist, because CheckExists writes it
        /// only when a file or directory is found.
        /// </summary>
        bool isfile = true;
        bool favorite = false;
        /// <summary>
        /// Only CheckExists sets this, and only the constructor calls CheckExists, so assigning
        /// Path later leaves this and isfile unchanged.
        /// </summary>
        bool exists;
        bool selected = false;
        bool anchor = false;

        /// <summary>
        /// Trailing backslashes are trimmed here but not in the constructor, so "C:\Dir\" becomes
        /// "C:\Dir" and its Name is "Dir" instead of empty.
        /// </summary>
        public string Path { get => path; set { ChangePath(value.TrimEnd('\\')); } }
        public string Parent { get => System.IO.Path.GetDirectoryName(path); }
        public string Extension { get => System.IO.Path.GetExtension(path); }
        public string Name { get => name; }
        public string DisplayStr { get => display_str; set => display_str = value; }
        public bool Favorite { get => favorite; set => favorite = value; }
        public string Star { get { if (!favorite) return "・"; else return "★"; } }
        public bool IsFile { get => isfile; }
        public string FileIcon { get { if (isfile) return "―"; return "▼"; } }
        public string AnchorIcon { get { if (!anchor) return "・"; return "◆"; } }
        public bool Exists { get => exists; }
        public bool Selected { get => selected; set => selected = value; }
        public bool Anchor { get => anchor; set => anchor = value; }


        public ObjectPath(string path, bool favorite = false)
        {
            ChangePath(path);

            this.favorite = favorite;
            CheckExists();
        }
        private void ChangePath(string path)
        {
            this.path = path;
            name = System.IO.Path.GetFileName(path);
            display_str = NameToDisplay();

        }
        /// <summary>
        /// A name longer than 30 characters keeps its first 27 and gains "...", so a 35-character
        /// name shows as 30 characters, while names of 30 or fewer pass unchanged.
        /// </summary>
        private string NameToDisplay()
        {
            if (name.Length > 30)
                return name.Substring(0, 27) + "...";
            else
                return name;
        }
        public void SwitchFavorite()
        {
            favorite = !favorite;
        }

        private void CheckExists()
        {
            if (System.IO.File.Exists(path))
            {
                exists = true;
                isfile = true;

                return;
            }
            if (System.IO.Directory.Exists(path))
            {
                exists = true;
                isfile = false;

                return;
            }
            exists = false;
        }

        public static bool FileExists(string path)
        {
            return System.IO.File.Exists(path);
        }

        public static bool DirectoryExists(string path)
        {
            return System.IO.Directory.Exists(path);
        }
        public static bool ObjectExists(string path)
        {
            return System.IO.File.Exists(path) || System.IO.Directory.Exists(path);
        }

        public static List<ObjectPath> GetFiles(string path)
        {
            List<ObjectPath> returnvalue = new List<ObjectPath>();
            // Directories are added before files in this overload.
            foreach (string item in System.IO.Directory.GetDirectories(path))
                returnvalue.Add(new ObjectPath(item));
            foreach (string item in System.IO.Directory.GetFiles(path))
                returnvalue.Add(new ObjectPath(item));

            return returnvalue;
        }

        public static List<ObjectPath> GetFiles(string path, string extension)
        {
            List<ObjectPath> returnvalue = new List<ObjectPath>();
            // The extension must match exactly, including the dot and letter case, so ".txt" skips
            // "a.TXT". Directories are added after the files and are not filtered.
            foreach (string item in System.IO.Directory.GetFiles(path))
                if (System.IO.Path.GetExtension(item) == extension)
                    returnvalue.Add(new ObjectPath(item));

            foreach (string item in System.IO.Directory.GetDirectories(path))
                returnvalue.Add(new ObjectPath(item));

            return returnvalue;
        }

        public static string GetExtension(string path)
        {
            return System.IO.Path.GetExtension(path);
        }
    }
}
