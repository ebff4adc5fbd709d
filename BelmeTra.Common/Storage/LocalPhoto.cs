/*
 * Holds one local photo's file path, size, modification time and SHA-256 text with its target
 * album, server id, upload state, last error, attempt count and times; it has no behavior of its
 * own.
 */
using System;

namespace BelmeTra.Common.Storage
{
	/// <summary>
	/// A local photo and its upload state.
	/// </summary>
	public sealed class LocalPhoto
	{
		public long RowId { get; set; }
		public string FilePath { get; set; } = null!;
		public long FileSize { get; set; }
		public DateTime ModifiedUtc { get; set; }
		public string Sha256 { get; set; } = null!;
		public string TargetAlbumId { get; set; } = null!;
		public string? ServerPhotoId { get; set; }
		public UploadState State { get; set; }
		public string? LastError { get; set; }
		public DateTime? UploadedAtUtc { get; set; }
		public int AttemptCount { get; set; }
		public DateTime? NextAttemptUtc { get; set; }
	}
}
