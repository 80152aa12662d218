/*
 * Compresses the current page's response when the browser's Accept-Encoding header allows it:
 * IsGZipSupported checks the header, and GZipEncodePage wraps the response filter in a gzip or
 * deflate stream and sets Content-Encoding to match.
 */
namespace TIPortal {
	using System;
	using System.IO.Compression;
	using System.Web;

	public class CommonUtil {
		public static bool IsGZipSupported() {
			string AcceptedEncoding = HttpContext.Current.Request.Headers["Accept-Encoding"];

			if(!string.IsNullOrEmpty(AcceptedEncoding)) {
				if(AcceptedEncoding.Contains("gzip") || AcceptedEncoding.Contains("deflate"))
					return true;
			}
			return false;
		}

		public static void GZipEncodePage() {
			if(IsGZipSupported()) {
				HttpResponse Response = HttpContext.Current.Response;
				string AcceptedEncoding = HttpContext.Current.Request.Headers["Accept-Encoding"];

				// gzip wins when both are listed, so the else branch runs only when deflate alone
				// matched.
				if(AcceptedEncoding.Contains("gzip")) {
					Response.Filter = new GZipStream(
							Response.Filter, CompressionMode.Compress);
					Response.AppendHeader("Content-Encoding", "gzip");
				}
				else {
					Response.Filter = new DeflateStream(
							Response.Filter, CompressionMode.Compress);
					Response.AppendHeader(
							"Content-Encoding", "deflate");
				}
			}
		}
	}
}
