using System;
using System.IO;
using System.Text;

/// <summary>
/// Read-only stream of a string's bytes in the given encoding, encoded piece by piece as they are
/// read so that a long text is never held twice. No byte order mark is written.
/// </summary>
public class StringByteStream : Stream
{
	private readonly string source;
	private readonly Encoder encoder;
	private readonly Encoding encoding;
	private readonly int minChars;
	private byte[] pending = new byte[0];
	private int pendingOffset;
	private int pendingCount;
	private int charIndex;

	/// <param name="minChars">Fewest characters encoded at a time; a larger read encodes as many
	/// characters as it asks bytes.</param>
	public StringByteStream(string source, Encoding encoding, int minChars)
	{
		this.source = source ?? string.Empty;
		this.encoding = encoding;
		this.encoder = encoding.GetEncoder();
		this.minChars = Math.Max(1, minChars);
	}

	public override int Read(byte[] buffer, int offset, int count)
	{
		int total = 0;
		while (count > 0)
		{
			if (pendingCount == 0)
			{
				if (charIndex >= source.Length)
					break;
				int chars = Math.Min(Math.Max(minChars, count), source.Length - charIndex);
				int maxBytes = encoding.GetMaxByteCount(chars);
				if (pending.Length < maxBytes)
					pending = new byte[maxBytes];
				bool last = charIndex + chars >= source.Length;
				pendingCount = encoder.GetBytes(source.ToCharArray(charIndex, chars), 0, chars, pending, 0, last);
				pendingOffset = 0;
				charIndex += chars;
				continue;
			}
			int n = Math.Min(count, pendingCount);
			Buffer.BlockCopy(pending, pendingOffset, buffer, offset, n);
			pendingOffset += n;
			pendingCount -= n;
			offset += n;
			count -= n;
			total += n;
		}
		return total;
	}

	public override bool CanRead { get { return true; } }
	public override bool CanSeek { get { return false; } }
	public override bool CanWrite { get { return false; } }
	public override long Length { get { throw new NotSupportedException(); } }
	public override long Position
	{
		get { throw new NotSupportedException(); }
		set { throw new NotSupportedException(); }
	}
	public override void Flush() { }
	public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
	public override void SetLength(long value) { throw new NotSupportedException(); }
	public override void Write(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
}
