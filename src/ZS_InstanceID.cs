/*
 * Splits the 16-bit instance ID space into fixed bands (reserved, static, host, four client slots
 * and an unknown band), with 65535 as the invalid marker. It hands out free IDs within a band and
 * classifies any ID back to its band. GetHostID and GetCurrentPlayerID pick a band and let GetID
 * walk a static counter through it, asking ZS_NetworkComponentContainer which IDs are taken. The
 * band bounds are static fields computed in declaration order, each from the one before, so moving
 * or resizing one shifts every later band. The nested test prints the bands and flags any value
 * covered by more than one.
 */
using System.Text;
using UnityEngine;

[System.Serializable]
public struct ZS_InstanceID : System.IComparable<ZS_InstanceID>, System.IEquatable<ZS_InstanceID>
{
	/// <summary>
	/// Inclusive bounds of one ID band: both min and max count as members in InstanceType and
	/// InstanceTypeCount.
	/// </summary>
	public struct ValRange
	{
		public ushort min;
		public ushort max;

		public ValRange(ushort min, ushort max)
		{
			this.min = min;
			this.max = max;
		}

		/// <summary>
		/// Reports negative, oversized or non-increasing bounds through DebugWrapper at minor
		/// severity, then narrows both with a plain cast; every band field below uses this overload
		/// because its arguments are int sums.
		/// </summary>
		public ValRange(int min, int max)
		{
			if (min < 0)
				DebugWrapper.LogException(string.Format("min >= 0 = {0} >= {1}", min, 0), DebugWrapper.ErrorSeverity.minor);
			if (min > ushort.MaxValue)
				DebugWrapper.LogException(string.Format("min <= UInt16.MaxValue = {0} <= {1}", min, ushort.MaxValue), DebugWrapper.ErrorSeverity.minor);
			if (max < 0)
				DebugWrapper.LogException(string.Format("max >= 0 = {0} >= {1}", max, 0), DebugWrapper.ErrorSeverity.minor);
			if (max > ushort.MaxValue)
				DebugWrapper.LogException(string.Format("max <= UInt16.MaxValue = {0} <= {1}", max, ushort.MaxValue), DebugWrapper.ErrorSeverity.minor);
			if (min >= max)
				DebugWrapper.LogException(string.Format("min < max = {0} < {1}", min, max), DebugWrapper.ErrorSeverity.minor);

			this.min = (ushort)min;
			this.max = (ushort)max;
		}
	}

	public enum EInstanceType
	{
		Unknown,
		Invalid,
		Reserved,
		Static,
		Host,
		Client,
	}

	private static ushort kActualMinVal = 0;
	private static ushort kActualMaxVal = ushort.MaxValue;
	/// <summary>
	/// 65535 is kept back as the invalid marker, which is why the usable maximum stops one below
	/// it.
	/// </summary>
	public static ushort kInvalid = kActualMaxVal;
	public static ushort kMinVal = kActualMinVal;
	public static ushort kMaxVal = (ushort)(kActualMaxVal - 1);
	public static ushort kValsPerClient = 10000;

	/// <summary>
	/// With these values the bands are reserved 0-10, static 11-110, host 111-10110, clients
	/// 10111-20110, 20111-30110, 30111-40110 and 40111-50110, and unknown 50111-60110; 60111 to
	/// 65534 fall in no band.
	/// </summary>
	public static ValRange kRandomReserved = new ValRange(kMinVal, kMinVal + 10);
	public static ValRange kStaticVals = new ValRange(kRandomReserved.max + 1, kRandomReserved.max + 100);
	public static ValRange kHostDynamicVals = new ValRange(kStaticVals.max + 1, kStaticVals.max + kValsPerClient);
	public static StackArray_4<ValRange> kDynamicClientVals = new StackArray_4<ValRange>(
		new ValRange(kHostDynamicVals.max + 0 * kValsPerClient + 1, kHostDynamicVals.max + 1 * kValsPerClient),
		new ValRange(kHostDynamicVals.max + 1 * kValsPerClient + 1, kHostDynamicVals.max + 2 * kValsPerClient),
		new ValRange(kHostDynamicVals.max + 2 * kValsPerClient + 1, kHostDynamicVals.max + 3 * kValsPerClient),
		new ValRange(kHostDynamicVals.max + 3 * kValsPerClient + 1, kHostDynamicVals.max + 4 * kValsPerClient));
	public static ValRange kUnknownVals = new ValRange(kHostDynamicVals.max + 4 * kValsPerClient + 1, kHostDynamicVals.max + 5 * kValsPerClient);

	/// <summary>
	/// Offset of the last ID handed out, relative to its band's min; sHostID serves the host band,
	/// while sCurrentID is shared by whichever band GetCurrentPlayerID picks, so a change of band
	/// keeps the old offset.
	/// </summary>
	private static ushort sHostID = 0;
	private static ushort sCurrentID = 0;

	public ushort id;

	public ZS_InstanceID(ushort id)
	{
		this.id = id;
	}

	/// <summary>
	/// Values outside 0 to 65535 are reported at crash severity before the cast; the implicit int
	/// conversion and GetID both go through this constructor.
	/// </summary>
	public ZS_InstanceID(int id)
	{
		if (id < kActualMinVal)
			DebugWrapper.LogException(string.Format("Id is too small, value of {0} expected to be in range of {1} and {2}", id, kActualMinVal, kActualMaxVal), DebugWrapper.ErrorSeverity.crash);
		if (id > kActualMaxVal)
			DebugWrapper.LogException(string.Format("Id is too big, value of {0} expected to be in range of {1} and {2}", id, kActualMinVal, kActualMaxVal), DebugWrapper.ErrorSeverity.crash);

		this.id = (ushort)id;
	}

	public static implicit operator ZS_InstanceID(int id)
	{
		return new ZS_InstanceID(id);
	}

	public static bool operator ==(ZS_InstanceID lhs, ZS_InstanceID rhs)
	{
		return lhs.id == rhs.id;
	}

	public static bool operator !=(ZS_InstanceID lhs, ZS_InstanceID rhs)
	{
		return !(lhs.id == rhs.id);
	}

	public static ZS_InstanceID GetHostID()
	{
		return GetID(ref sHostID, kHostDynamicVals);
	}

	/// <summary>
	/// The connected player's index picks one of the four client bands; no server manager, no
	/// player, or an index outside 0-3 falls back to the unknown band.
	/// </summary>
	public static ZS_InstanceID GetCurrentPlayerID()
	{
		var player = SingletonBase<ZS_ServerManagment>.Instance == null ? null : SingletonBase<ZS_ServerManagment>.Instance.GetCurrentConnectedPlayer(true);
		if (player == null || player.index < 0 || player.index >= kDynamicClientVals.Length)
			return GetID(ref sCurrentID, kUnknownVals);

		return GetID(ref sCurrentID, kDynamicClientVals[player.index]);
	}

	/// <summary>
	/// Advances the offset one step before testing, wrapping back to 0 past max minus min, and
	/// returns the first offset whose ID the container does not hold, leaving the counter on it.
	/// Example: host band with counter 0 gives rangeSize 9999, tries offset 1 and returns 112 if
	/// that is free. The starting offset is not tested again, so a full lap ends at the log below.
	/// </summary>
	static ZS_InstanceID GetID(ref ushort counter, ValRange range)
	{
		int rangeSize = range.max - range.min;
		ushort start = counter++;
		if (counter > rangeSize)
			counter = 0;

		while (counter != start)
		{
			var candidate = new ZS_InstanceID(counter + range.min);
			if (!ZS_NetworkComponentContainer.DoesIDExists(candidate))
				return candidate;

			++counter;
			if (counter > rangeSize)
				counter = 0;
		}

		// Reached only when every other offset in the band is taken; the returned ID is the
		// starting offset's.
		DebugWrapper.LogException("Couldn't find a valid ID that hasn't been already assigned", DebugWrapper.ErrorSeverity.crash);
		return new ZS_InstanceID(counter + range.min);
	}

	public void Parse(IMessageInterface parser)
	{
		parser.Serialize(ref id, "InstanceID");
	}

	/// <summary>
	/// Tests invalid, reserved, static, host and then the client bands in that order; IDs in the
	/// unknown band or between 60111 and 65534 both give Unknown.
	/// </summary>
	public static EInstanceType InstanceType(ZS_InstanceID id)
	{
		if (id.id == kInvalid)
			return EInstanceType.Invalid;
		if (id.id >= kRandomReserved.min && id.id <= kRandomReserved.max)
			return EInstanceType.Reserved;
		if (id.id >= kStaticVals.min && id.id <= kStaticVals.max)
			return EInstanceType.Static;
		if (id.id >= kHostDynamicVals.min && id.id <= kHostDynamicVals.max)
			return EInstanceType.Host;

		for (int i = 0; i < kDynamicClientVals.Length; ++i)
		{
			var range = kDynamicClientVals[i];
			if (range.min <= id.id && id.id <= range.max)
				return EInstanceType.Client;
		}

		return EInstanceType.Unknown;
	}

	/// <summary>
	/// Counts every band holding the ID, including the unknown band that InstanceType never
	/// reports; with the current values each ID from 0 to 60110 counts 1 and 60111 to 65534 count
	/// 0.
	/// </summary>
	public static int InstanceTypeCount(ZS_InstanceID id)
	{
		int count = 0;
		if (id.id == kInvalid)
			++count;
		if (id.id >= kRandomReserved.min && id.id <= kRandomReserved.max)
			++count;
		if (id.id >= kStaticVals.min && id.id <= kStaticVals.max)
			++count;
		if (id.id >= kHostDynamicVals.min && id.id <= kHostDynamicVals.max)
			++count;
		if (id.id >= kUnknownVals.min && id.id <= kUnknownVals.max)
			++count;

		for (int i = 0; i < kDynamicClientVals.Length; ++i)
		{
			var range = kDynamicClientVals[i];
			if (range.min <= id.id && id.id <= range.max)
				++count;
		}

		return count;
	}

	public EInstanceType InstanceType()
	{
		return InstanceType(this);
	}

	/// <summary>
	/// Returns quietly when the type already matches, otherwise logs an error against the context
	/// object; Unknown has no case, so expecting Unknown for an ID of another type throws
	/// NotImplementedException.
	/// </summary>
	public static void EnsureIsOfType(ZS_InstanceID id, EInstanceType type, Object context)
	{
		var currentType = InstanceType(id);
		if (currentType == type)
			return;

		switch (type)
		{
			case EInstanceType.Invalid:
				Debug.LogError(string.Format("Expected the type of {0} of value {1} to be {2}, current type of {3}", type, id, kInvalid, currentType), context);
				break;
			case EInstanceType.Reserved:
				Debug.LogError(string.Format("Expected the type of {0} of value {1} to be between {2} - {3}, current type of {4}", type, id, kRandomReserved.min, kRandomReserved.max, currentType), context);
				break;
			case EInstanceType.Static:
				Debug.LogError(string.Format("Expected the type of {0} of value {1} to be between {2} - {3}, current type of {4}", type, id, kStaticVals.min, kStaticVals.max, currentType), context);
				break;
			case EInstanceType.Host:
				Debug.LogError(string.Format("Expected the type of {0} of value {1} to be between {2} - {3}, current type of {4}", type, id, kHostDynamicVals.min, kHostDynamicVals.max, currentType), context);
				break;
			case EInstanceType.Client:
				// The client bands are contiguous, so one span from the first band's min to the
				// last band's max covers all four.
				Debug.LogError(string.Format("Expected the type of {0} of value {1} to be between {2} - {3}, current type of {4}", type, id, kDynamicClientVals[0].min, kDynamicClientVals[kDynamicClientVals.Length - 1].max, currentType), context);
				break;
			default:
				throw new System.NotImplementedException(type.ToString());
		}
	}

	public bool IsValid()
	{
		return id != kInvalid;
	}

	public override int GetHashCode()
	{
		return id.GetHashCode();
	}

	public override string ToString()
	{
		return id.ToString();
	}

	/// <summary>
	/// Orders by raw value, which also orders by band because the bands ascend.
	/// </summary>
	int System.IComparable<ZS_InstanceID>.CompareTo(ZS_InstanceID other)
	{
		return id.CompareTo(other.id);
	}

	bool System.IEquatable<ZS_InstanceID>.Equals(ZS_InstanceID other)
	{
		return this == other;
	}

	public class InstanceIDTest
	{
		[NUnit.Framework.Test]
		public void Test()
		{
			var builder = new StringBuilder();
			builder.Append("Current Values\n");
			builder.Append(string.Format("{0}: min={1}, max={2}\n", "kRandomReserved", kRandomReserved.min, kRandomReserved.max));
			builder.Append(string.Format("{0}: min={1}, max={2}\n", "kStaticVals", kStaticVals.min, kStaticVals.max));
			builder.Append(string.Format("{0}: min={1}, max={2}\n", "kHostDynamicVals", kHostDynamicVals.min, kHostDynamicVals.max));
			for (int i = 0; i < kDynamicClientVals.Length; ++i)
				builder.Append(string.Format("{0}[{1}]: min={2}, max={3}\n", "kDynamicClientVals", i, kDynamicClientVals[i].min, kDynamicClientVals[i].max));
			builder.Append(string.Format("{0}: min={1}, max={2}\n", "kUnknownVals", kUnknownVals.min, kUnknownVals.max));
			Debug.Log(builder.ToString());

			builder.Clear();
			// Stops below 65535, so the invalid marker is never counted; uncovered values only go
			// into the printed list, while overlaps also raise an exception log.
			for (int value = kActualMinVal; value < kActualMaxVal; ++value)
			{
				var instanceId = new ZS_InstanceID(value);
				int count = InstanceTypeCount(instanceId);
				if (count != 1)
					builder.Append(string.Format("{0}:{1}\n", instanceId, count));
				if (count > 1)
					DebugWrapper.LogException(string.Format("ID of id={0} belongs to multiple types, count={1}", instanceId, count), DebugWrapper.ErrorSeverity.minor);
			}
			Debug.Log(builder.ToString());
		}
	}
}
