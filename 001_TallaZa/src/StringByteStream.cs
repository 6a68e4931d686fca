using System;
using System.IO;
using System.Text;

/// <summary>
/// Read-only stream of a string's bytes in the given encoding (no preamble), encoded a few
/// characters at a time instead of all at once.
/// </summary>
public class StringByteStream : Stream
{
	private readonly string text;
	private readonly Encoder encoder;
	private readonly int charsPerChunk;
	private readonly byte[] chunk;
	private int textPosition = 0;
	private int chunkPosition = 0;
	private int chunkLength = 0;

	public StringByteStream(string text, Encoding encoding, int charsPerChunk)
	{
		this.text = text ?? string.Empty;
		this.encoder = encoding.GetEncoder();
		this.charsPerChunk = Math.Max(1, charsPerChunk);
		// Room for a held-back high surrogate as well as the chunk itself.
		this.chunk = new byte[encoding.GetMaxByteCount(this.charsPerChunk + 1)];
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

	public override int Read(byte[] buffer, int offset, int count)
	{
		int read = 0;
		while (read < count)
		{
			if (this.chunkPosition >= this.chunkLength && !this.FillChunk())
			{
				break;
			}
			int n = Math.Min(count - read, this.chunkLength - this.chunkPosition);
			Buffer.BlockCopy(this.chunk, this.chunkPosition, buffer, offset + read, n);
			this.chunkPosition += n;
			read += n;
		}
		return read;
	}

	private bool FillChunk()
	{
		if (this.textPosition >= this.text.Length)
		{
			return false;
		}
		int chars = Math.Min(this.charsPerChunk, this.text.Length - this.textPosition);
		bool last = this.textPosition + chars >= this.text.Length;
		this.chunkLength = this.encoder.GetBytes(this.text.ToCharArray(this.textPosition, chars), 0, chars, this.chunk, 0, last);
		this.chunkPosition = 0;
		this.textPosition += chars;
		return true;
	}

	public override void Flush()
	{
	}

	public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
	public override void SetLength(long value) { throw new NotSupportedException(); }
	public override void Write(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
}
