using System.IO;
using System.Runtime.CompilerServices;
namespace ModuleAPI.Settings
{
	/// <summary>
	/// Every group has a fixed count, so the data carries no lengths and the block layout is set
	/// entirely by the read order below.
	/// </summary>
	internal struct RecordSet
	{
		public GroupAPart[] GroupA;

		public GroupBPart[] GroupB;

		public GroupCPart[] GroupC;

		public SingleAPart[] SingleA;

		public SingleBPart[] SingleB;

		public PairAPart[] PairA;

		public PairBPart[] PairB;

		public PairCPart[] PairC;

		public PairDPart[] PairD;

		public SetAPart[] SetA;

		public SetBPart[] SetB;

		public SetCPart[] SetC;

		public RecordEntry[] Entries;

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal RecordSet(BinaryReader reader)
		{
			int i;

			CallRuntimeHook();

			// Groups must be read in exactly this sequence, since each sub-record constructor
			// consumes the next bytes from the shared reader; swapping any two groups shifts every
			// later field.
			GroupA = new GroupAPart[6];
			for (i = 0; i < 6; i++)
			{
				GroupA[i] = new GroupAPart(reader);
			}

			GroupB = new GroupBPart[6];
			for (i = 0; i < 6; i++)
			{
				GroupB[i] = new GroupBPart(reader);
			}

			GroupC = new GroupCPart[6];
			for (i = 0; i < 6; i++)
			{
				GroupC[i] = new GroupCPart(reader);
			}

			// Single groups are still stored as one-element arrays so all groups share the same
			// array shape.
			SingleA = new SingleAPart[1];
			SingleA[0] = new SingleAPart(reader);

			SingleB = new SingleBPart[1];
			SingleB[0] = new SingleBPart(reader);

			PairA = new PairAPart[2];
			for (i = 0; i < 2; i++)
			{
				PairA[i] = new PairAPart(reader);
			}

			PairB = new PairBPart[2];
			for (i = 0; i < 2; i++)
			{
				PairB[i] = new PairBPart(reader);
			}

			PairC = new PairCPart[2];
			for (i = 0; i < 2; i++)
			{
				PairC[i] = new PairCPart(reader);
			}

			PairD = new PairDPart[2];
			for (i = 0; i < 2; i++)
			{
				PairD[i] = new PairDPart(reader);
			}

			// The three sets and the entries each hold twelve sub-records, read in index order
			// from zero to eleven.
			SetA = new SetAPart[12];
			for (i = 0; i < 12; i++)
			{
				SetA[i] = new SetAPart(reader);
			}

			SetB = new SetBPart[12];
			for (i = 0; i < 12; i++)
			{
				SetB[i] = new SetBPart(reader);
			}

			SetC = new SetCPart[12];
			for (i = 0; i < 12; i++)
			{
				SetC[i] = new SetCPart(reader);
			}

			// Entries come last, each reading its own header and item before the next entry
			// starts.
			Entries = new RecordEntry[12];
			for (i = 0; i < 12; i++)
			{
				Entries[i] = new RecordEntry(reader);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void CallRuntimeHook()
		{
			ModuleAPI.Runtime.RuntimeHook.Initialize();
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool ReturnTrue()
		{
			return true;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool ReturnFalse()
		{
			return false;
		}
	}
}
