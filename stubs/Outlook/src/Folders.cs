// Part of the Outlook stand-in (see Application.cs): mail folders are the folders of the mailbox
// folder, and their mails the *.eml files in them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace Microsoft.Office.Interop.Outlook
{
    /// <summary>
    /// A mail folder
    /// </summary>
    public class MAPIFolder
    {
        private string _path;
        private object _parent;

        internal MAPIFolder(string path, object parent)
        {
            _path = path;
            _parent = parent;
        }

        /// <summary>The name of the folder</summary>
        public string Name
        {
            get { return Path.GetFileName(_path); }
        }

        /// <summary>The folder or namespace holding this folder</summary>
        public object Parent
        {
            get { return _parent; }
        }

        /// <summary>The sub folders, in name order</summary>
        public Folders Folders
        {
            get
            {
                List<MAPIFolder> folders = new List<MAPIFolder>();
                string[] paths = Directory.GetDirectories(_path);
                Array.Sort(paths, StringComparer.OrdinalIgnoreCase);
                foreach (string path in paths)
                {
                    folders.Add(new MAPIFolder(path, this));
                }
                return new Folders(folders);
            }
        }

        /// <summary>The mails in the folder, in file name order</summary>
        public Items Items
        {
            get
            {
                string[] files = Directory.GetFiles(_path, "*.eml");
                Array.Sort(files, StringComparer.OrdinalIgnoreCase);
                return new Items(files);
            }
        }
    }

    /// <summary>
    /// A list of folders
    /// </summary>
    public class Folders : IEnumerable
    {
        private IList<MAPIFolder> _folders;

        internal Folders(IList<MAPIFolder> folders)
        {
            _folders = folders;
        }

        /// <summary>Returns the folder with the given name, failing as Outlook does when there is none</summary>
        public MAPIFolder this[string name]
        {
            get
            {
                foreach (MAPIFolder folder in _folders)
                {
                    if (string.Equals(folder.Name, name, StringComparison.OrdinalIgnoreCase)) return folder;
                }
                throw new ArgumentException("The folder '" + name + "' does not exist.");
            }
        }

        /// <inheritdoc/>
        public IEnumerator GetEnumerator()
        {
            return _folders.GetEnumerator();
        }
    }

    /// <summary>
    /// The mails of a folder
    /// </summary>
    public class Items : IEnumerable
    {
        private string[] _files;

        internal Items(string[] files)
        {
            _files = files;
        }

        /// <summary>The number of mails</summary>
        public int Count
        {
            get { return _files.Length; }
        }

        /// <summary>Returns the mail at the given index, counting from 1</summary>
        public object this[int index]
        {
            get { return new MailItemClass(MimeKit.MimeMessage.Load(_files[index - 1])); }
        }

        /// <inheritdoc/>
        public IEnumerator GetEnumerator()
        {
            for (int i = 1; i <= _files.Length; i++)
            {
                yield return this[i];
            }
        }
    }
}
