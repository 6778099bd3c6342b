/*
 * Compresses and inflates strings and byte arrays with the zlib stream classes, using in-memory
 * streams for every step.
 */
using System.IO;
using ComponentAce.Compression.Libs.zlib;

public static class Zipper
{
	private static byte[] ZipStream(Stream inflatedStream)
	{
		var deflatedMemoryStream = new MemoryStream();
		var outZStream = new ZOutputStream(deflatedMemoryStream, zlibConst.Z_DEFAULT_COMPRESSION);
		byte[] compbytes = null;
		try
		{
			inflatedStream.CopyTo(outZStream);
		}
		finally
		{
			// Closing the zlib stream flushes the remaining compressed data, so ToArray must come
			// after it.
			outZStream.Close();
			compbytes = deflatedMemoryStream.ToArray();
			inflatedStream.Close();
			deflatedMemoryStream.Close();
		}
		return compbytes;
	}
	
	public static byte[] ZipString(string sBuffer)
	{
		// ASCII encoding turns any character outside that range into '?', so such text does not
		// round-trip.
		return ZipStream(new MemoryStream(System.Text.Encoding.ASCII.GetBytes(sBuffer)));
	}

	private static MemoryStream UnzipStream(System.IO.Stream deflatedStream)
	{
		using (var inflatedMemoryStream = new MemoryStream())
		{
			// Created without a compression level, this stream inflates whatever is written to it.
			using (var outZStream = new ZOutputStream(inflatedMemoryStream))
			{
				deflatedStream.CopyTo(outZStream);
				
				inflatedMemoryStream.Position = 0;
				// The data is copied into a fresh stream at position 0 because the inner streams
				// are disposed when the using blocks exit.
				var msout = new MemoryStream();
				inflatedMemoryStream.CopyTo(msout);
				msout.Position = 0;
				return msout;
			}
		}
	}

	public static string UnzipString(byte[] compbytes)
	{
		string sout;
		using (var compressedStream = new MemoryStream(compbytes))
		{
			using (var st = UnzipStream(compressedStream))
			{
				// Decoding uses the StreamReader default, UTF-8, which reads the ASCII output of
				// ZipString unchanged.
				var sr = new StreamReader(st);
				sout = sr.ReadToEnd();
			}
		}
		return sout;
	}
	
	public static byte[] ZipBytes(byte[] uncompressedBytes)
	{
		return ZipStream(new MemoryStream(uncompressedBytes));
	}

	public static byte[] UnzipBytes(byte[] inputBytes)
	{
		using (var input = new MemoryStream(inputBytes))
		{
			using (var compressedStream = UnzipStream(input))
			{
				var outputBytes = compressedStream.ToArray();
				return outputBytes;
			}
		}
	}
}
