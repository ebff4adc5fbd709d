using BelmeTra.Common.Storage;

namespace BelmeTra.Common.Upload
{
	/// <summary>
	/// Describes a per-file upload state transition.
	/// </summary>
	public sealed class UploadWorkerEvent
	{
		/// <summary>
		/// Fixed once the event is built; Photo starts null until initialised.
		/// </summary>
		public LocalPhoto Photo { get; init; } = null!;
		public UploadState OldState { get; init; }
		public UploadState NewState { get; init; }
		public string? Message { get; init; }
	}
}
