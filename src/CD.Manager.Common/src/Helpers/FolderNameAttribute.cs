/*
 * Attaches a folder name to a field; PlatformFoldersHelper reads it from PlatformFolders members
 * to build data folder paths.
 */
using System;

namespace Eldatix.CD.Manager.Common.Helpers
{
    [AttributeUsage(AttributeTargets.Field)]
    sealed class FolderNameAttribute : Attribute
    {
        public FolderNameAttribute(string name) => Name = name;
        public string Name { get; set; }
    }
}
