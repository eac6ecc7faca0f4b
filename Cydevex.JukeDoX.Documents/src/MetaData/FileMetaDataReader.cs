/*
 * Exposes the name and the basic file-system metadata of one path through a FileInfo made once in
 * the constructor. GetProperties hands back the name, the two timestamps and the owner as Property
 * objects.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Principal;

namespace Cydevex.JukeDoX.Documents.MetaData
{
	public class FileMetaDataReader
	{
		readonly FileInfo fileinfo;
		public FileMetaDataReader(string path)
		{
			fileinfo = new FileInfo(path);
		}

		/// <summary>
		/// ファイル名（拡張子あり）
		/// </summary>
		public string Name
		{
			get
			{
				return fileinfo.Name.Trim();
			}
		}
		/// <summary>
		/// ファイル名（拡張子なし）
		/// </summary>
		public string NameWithoutExtenson
		{
			get
			{
				// Trims both before and after removing the extension, so " report .txt " becomes
				// "report .txt", then "report ", then "report".
				return Path.GetFileNameWithoutExtension(fileinfo.Name.Trim()).Trim();
			}
		}

		/// <summary>
		/// This is an iterator, so nothing is read from the file until it is enumerated, and each
		/// enumeration reads again. The timestamps are turned to text with the current culture's
		/// format, and the owner lookup runs only when the fourth item is reached.
		/// </summary>
		public IEnumerable<Property> GetProperties()
		{
			yield return new Property("Name", PropertyType.FileName, fileinfo.Name);
			yield return new Property("CreationTime", PropertyType.FileCreateTime, fileinfo.CreationTime.ToString());
			yield return new Property("LastWriteTime", PropertyType.FileLastModifiedTime, fileinfo.LastWriteTime.ToString());
			yield return new Property("Owner", PropertyType.FileOwner, this.GetOwner());
		}

		/// <summary>
		/// Windows ACL で所有者を読む。ACL のない環境(Mono on Unix)では null。
		/// </summary>
		private string GetOwner()
		{
			try
			{
				return fileinfo.GetAccessControl().GetOwner(typeof(NTAccount)).Value;
			}
			catch (PlatformNotSupportedException)
			{
				return null;
			}
		}
	}

}
