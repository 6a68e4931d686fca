using System;
using System.IO;

/// <summary>
/// Read-only stream that passes its inner stream's bytes through unchanged: the stand-in for a
/// decompressor when the data is not compressed.
/// </summary>
public class SE9IdentityStream : Stream
{
	private readonly Stream inner;

	public SE9IdentityStream(Stream inner)
	{
		this.inner = inner;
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
		return this.inner.Read(buffer, offset, count);
	}

	public override void Flush()
	{
	}

	public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
	public override void SetLength(long value) { throw new NotSupportedException(); }
	public override void Write(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }

	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			this.inner.Dispose();
		}
		base.Dispose(disposing);
	}
}
