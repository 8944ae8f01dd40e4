/*
 * Two buffer-serializable types for a lockstep room: the list of user names in the room and the
 * session's startup settings. Each WriteTo writes its fields in a fixed order, and the matching
 * ReadFrom reads them back in that same order, so the two methods must always change together. The
 * manual update option is carried as an int.
 */
using System.Collections.Generic;

namespace GCloud.LockStep
{
	public class LockStepRoomUserCollection : ApolloBufferBase
	{
		/// <summary>
		/// Starts null and the constructor does not set it, so it must be assigned or read in
		/// before Clear is called.
		/// </summary>
		public List<string> RoomUserCollection;

		public LockStepRoomUserCollection()
		{
		}

		public void Clear()
		{
			RoomUserCollection.Clear();
		}

		public override void WriteTo(ApolloBufferWriter writer)
		{
			writer.Write(RoomUserCollection);
		}

		public override void ReadFrom(ApolloBufferReader reader)
		{
			reader.Read(ref RoomUserCollection);
		}
	}

	public class LockStepInitializeInfo : ApolloBufferBase
	{
		public int MaxBufferSize;
		public int StartFrameId;
		public LockStepManualUpdateOption ManualUpdateOption;
		public bool IsTcpCritical;
		public int MaxHistorySize;
		public bool EnableMesh;

		public LockStepInitializeInfo()
		{
			// 100 * 1024 = 102400 bytes; StartFrameId, ManualUpdateOption and IsTcpCritical keep
			// their type defaults.
			MaxBufferSize = (100 * 1024);	// default 100KB
			MaxHistorySize = 0;
			EnableMesh = false;
		}

		public override void WriteTo(ApolloBufferWriter writer)
		{
			writer.Write(MaxBufferSize);
			writer.Write(StartFrameId);
			// The enum goes on the wire as its int value, which ReadFrom casts back.
			writer.Write((int)ManualUpdateOption);
			writer.Write(IsTcpCritical);
			writer.Write(MaxHistorySize);
			writer.Write(EnableMesh);
		}

		public override void ReadFrom(ApolloBufferReader reader)
		{
			reader.Read(ref MaxBufferSize);
			reader.Read(ref StartFrameId);
			// A temporary int is read and then cast, so any stored int becomes an option value,
			// including ones with no named member.
			int manualOption = 0;
			reader.Read(ref manualOption);
			ManualUpdateOption = (LockStepManualUpdateOption)manualOption;
			reader.Read(ref IsTcpCritical);
			reader.Read(ref MaxHistorySize);
            reader.Read(ref EnableMesh);
		}
	}
}
