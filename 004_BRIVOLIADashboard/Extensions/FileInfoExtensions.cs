/*
 * Lets a FileInfo use the file-name creation-time parser in StringExtensions by passing it the
 * file's full path.
 */
using System;
using System.IO;

namespace LanvoLix.Common.Extensions
{
    public static class FileInfoExtensions
    {
        public static DateTime Parse3CXCreationTimeFromFileName(this FileInfo fileInfo)
        {
            return StringExtensions.Parse3CXCreationTimeFromFileNameString(fileInfo.FullName);
        }
    }
}
