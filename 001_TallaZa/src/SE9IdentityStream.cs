using System;
using System.IO;

/// <summary>
/// Passes reads and writes through to the wrapped stream unchanged; stands where a decoding stream
/// would go when the data needs no decoding. Disposing it disposes the wrapped stream.
/// </summary>
public class SE9IdentityStream : Stream
{
	private readonly Stream inner;

	public SE9IdentityStream(Stream inner)
	{
		if (inner == null)
			throw new ArgumentNullException("inner");
		this.inner = inner;
	}

	public override bool CanRead { get { return inner.CanRead; } }
	public override bool CanSeek { get { return false; } }
	public override bool CanWrite { get { return inner.CanWrite; } }
	public override long Length { get { throw new NotSupportedException(); } }
	public override long Position
	{
		get { throw new NotSupportedException(); }
		set { throw new NotSupportedException(); }
	}

	public override int Read(byte[] buffer, int offset, int count)
	{
		return inner.Read(buffer, offset, count);
	}

	public override void Write(byte[] buffer, int offset, int count)
	{
		inner.Write(buffer, offset, count);
	}

	public override void Flush()
	{
		inner.Flush();
	}

	public override long Seek(long offset, SeekOrigin origin)
	{
		throw new NotSupportedException();
	}

	public override void SetLength(long value)
	{
		throw new NotSupportedException();
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing)
			inner.Dispose();
		base.Dispose(disposing);
	}
}
