/*
 * Holds metadata for a server resource (href, ETag, size, lock token, owner and timeout, and extra
 * name/value properties), and maps file extensions to MIME types. MimeType copies its flat pair
 * table into a dictionary once, in the static constructor, before any lookup runs. GetMimeType
 * then answers from that dictionary, lowercasing the key and falling back to text/plain.
 */
using System;
using System.Collections.Generic;

namespace Novell.IceDesktop
{
	/// <summary>
	/// A single name/value pair; the constructor stores both as given, so either may be null.
	/// </summary>
	public class DavProperty
		{
			public string Name;
			public string Value;

			public DavProperty(string name, string propvalue)
			{
				Name = name;
				Value = propvalue;
			}
		}
	
	public class DavResource
		{
			public string DisplayName;
			public DateTime CreationTime;
			public DateTime ModifiedTime;
			public string HRef;
			public string ETag;
			public ulong Size;
			public bool IsCollection;
			public string LockToken;
			public string LockOwner;
			public DateTime LockTimeout;
			public List<DavProperty> DeadProperties;

			/// <summary>
			/// Starts as a non-collection with an empty DeadProperties list, so callers can add
			/// properties without a null check; the other fields keep their defaults (null strings,
			/// zero size, DateTime.MinValue).
			/// </summary>
			public DavResource()
			{
				IsCollection = false;
				DeadProperties = new List<DavProperty>();
			}	
		}

	public class MimeType {
		/// <summary>
		/// Flat table of pairs: each even index is an extension without its dot, and the next odd
		/// index is its MIME type, e.g. mtypes[0] "h" goes with mtypes[1] "text/plain".
		/// </summary>
		static string[] mtypes = {
		"h",			"text/plain",
		"cs",			"text/plain",
		"c",			"text/plain",
		"txt",			"text/plain",
		"htm",			"text/html",
		"html",			"text/html",
		"mdl",			"text/html",
		"css",			"text/css",
		"xml",			"text/xml",
		"rtf",			"application/rtf",
		"tex",			"application/x-tex",
		"gz",			"application/x-gzip",
		"gtar",			"application/x-gtar",
		"tar",			"application/x-tar",
		"zip",			"application/x-zip-compressed",
		"z",			"application/x-compress",
		"pac",			"application/x-ns-proxy-autoconfig",
		"jf",			"application/x-javascript",
		"js",			"application/x-javascript",
		"exe",			"application/octet-stream",
		"doc",			"application/msword",
		"ppt",			"application/mspowerpoint",
		"pps",			"application/mspowerpoint",
		"ppz",			"application/mspowerpoint",
		"wks",			"application/vnd.ms-works",
		"oda",			"application/oda",
		"smil",			"application/smil",
		"smi",			"application/smil",
		"sit",			"application/x-stuffit",
		"ps",			"application/postscript",
		"pdf",			"application/pdf",
		"swf",			"application/x-shockwave-flash",
		"tcl",			"application/x-tcl",
		"xls",			"application/vnd.ms-excel",
		"xlw",			"application/vnd.ms-excel",
		"xap",			"application/x-silverlight-app",
		"odp",			"application/vnd.oasis.opendocument.presentation",
		"odt",			"application/vnd.oasis.opendocument.text",
		"ots",			"application/x-vnd.oasis.opendocument.spreadsheet-template",
		"ods",			"application/vnd.oasis.opendocument.spreadsheet",
		"avi",			"video/x-msvideo", 
		"qt",			"video/quicktime",
		"mov",			"video/quicktime",
		"mp2",			"video/mpeg",
		"mpeg",			"video/mpeg",
		"mpg",			"video/mpeg",
		"mpe",			"video/mpeg",
		"wav",			"audio/x-wav",
		"aac",			"audio/x-aac",
		"mp3",			"audio/x-mp3",
		"wma",			"audio/x-ms-wma",
		"ogg",			"audio/x-ogg",
		"ram",			"audio/x-pn-realaudio",
		"ra",			"audio/x-pn-realaudio",
		"bmp",			"image/x-MS-bmp",
		"rgb",			"image/x-rgb",
		"gif",			"image/gif",
		"png",			"image/png",
		"tif",			"image/tiff",
		"tiff",			"image/tiff",
		"jpg",			"image/jpeg",
		"jpeg",			"image/jpeg",
		"ico",			"image/x-icon",
		"svg",			"image/svg+xml",
		"iso",			"inode/iso"
	};
	static Dictionary<string, string> mimeTypeDictionary;
	
	public MimeType() {
	}

	static MimeType() {
		mimeTypeDictionary = new Dictionary<string, string>();
		// Steps i by two per pass. Add throws on a repeated extension and the catch drops that
		// pair, so the first pair listed wins.
		for (int i = 0;i < mtypes.Length; i ++, i ++) {
			try {
				mimeTypeDictionary.Add(mtypes[i], mtypes[i+1]);
			} catch {
			}
		}
	}

	public static string GetMimeType(string fileExtension) {
		// Keys are lowercase and have no leading dot: "PDF" becomes "pdf" and gives
		// application/pdf, while ".pdf" or an unlisted "xyz" returns text/plain; a null extension
		// throws at ToLower.
		fileExtension = fileExtension.ToLower();
		if (mimeTypeDictionary.ContainsKey(fileExtension)) {
			return mimeTypeDictionary[fileExtension];
		} else {
			return "text/plain";
		}
	}
}
}
