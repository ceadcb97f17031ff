using System.IO;
using System.Runtime.CompilerServices;
namespace LKMIFILGEENICHDGIJPILNJDPMCLDIMNNFPB
{
	/// <summary>
	/// Every group has a fixed count, so the data carries no lengths and the block layout is set
	/// entirely by the read order below.
	/// </summary>
	internal struct RecordSet
	{
		public LOHCKBPDCNJNOPNIJFOFAIODKGABNNLLOOOL[] GroupA;

		public LHFALHBICPNFBHIJDNNCJOGPMNEHOAMHAMLH[] GroupB;

		public BNKHJIMDNHDPJOKPAJPHIMHFGLNDBOPPGGFP[] GroupC;

		public HNAAKOHDEPBHNOEHOFJKLALIEIPGPKHEFIKG[] SingleA;

		public LKPLFDBBFDCIEBBKFCIENMKOBBPLIIPFOHII[] SingleB;

		public LDJNLHLNIKFKDLADLLJABEPBECNJIPCOGJHO[] PairA;

		public KEMGHFBDPBJDCENIJMFLCKOJCLCPCOBHMJEL[] PairB;

		public HBPKLKFEKEPBCKIEPMNHPLCJDJCOKBDBHNDP[] PairC;

		public FAAEKGAJGBNEBJAPPCIILOHNFAECJHHPFHND[] PairD;

		public KDIPIJNNFEGGAKLPEMNBEBHHANLMCPGAIJNH[] SetA;

		public EMGCLIDLBGJPGNADOBJNNPAGKGODLAIOCKJN[] SetB;

		public EELDPFADPCENCAGHLOCEOGGAFLPNACGBDOMB[] SetC;

		public RecordEntry[] Entries;

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal RecordSet(BinaryReader reader)
		{
			int i;

			CallRuntimeHook();

			// Groups must be read in exactly this sequence, since each sub-record constructor
			// consumes the next bytes from the shared reader; swapping any two groups shifts every
			// later field.
			GroupA = new LOHCKBPDCNJNOPNIJFOFAIODKGABNNLLOOOL[6];
			for (i = 0; i < 6; i++)
			{
				GroupA[i] = new LOHCKBPDCNJNOPNIJFOFAIODKGABNNLLOOOL(reader);
			}

			GroupB = new LHFALHBICPNFBHIJDNNCJOGPMNEHOAMHAMLH[6];
			for (i = 0; i < 6; i++)
			{
				GroupB[i] = new LHFALHBICPNFBHIJDNNCJOGPMNEHOAMHAMLH(reader);
			}

			GroupC = new BNKHJIMDNHDPJOKPAJPHIMHFGLNDBOPPGGFP[6];
			for (i = 0; i < 6; i++)
			{
				GroupC[i] = new BNKHJIMDNHDPJOKPAJPHIMHFGLNDBOPPGGFP(reader);
			}

			// Single groups are still stored as one-element arrays so all groups share the same
			// array shape.
			SingleA = new HNAAKOHDEPBHNOEHOFJKLALIEIPGPKHEFIKG[1];
			SingleA[0] = new HNAAKOHDEPBHNOEHOFJKLALIEIPGPKHEFIKG(reader);

			SingleB = new LKPLFDBBFDCIEBBKFCIENMKOBBPLIIPFOHII[1];
			SingleB[0] = new LKPLFDBBFDCIEBBKFCIENMKOBBPLIIPFOHII(reader);

			PairA = new LDJNLHLNIKFKDLADLLJABEPBECNJIPCOGJHO[2];
			for (i = 0; i < 2; i++)
			{
				PairA[i] = new LDJNLHLNIKFKDLADLLJABEPBECNJIPCOGJHO(reader);
			}

			PairB = new KEMGHFBDPBJDCENIJMFLCKOJCLCPCOBHMJEL[2];
			for (i = 0; i < 2; i++)
			{
				PairB[i] = new KEMGHFBDPBJDCENIJMFLCKOJCLCPCOBHMJEL(reader);
			}

			PairC = new HBPKLKFEKEPBCKIEPMNHPLCJDJCOKBDBHNDP[2];
			for (i = 0; i < 2; i++)
			{
				PairC[i] = new HBPKLKFEKEPBCKIEPMNHPLCJDJCOKBDBHNDP(reader);
			}

			PairD = new FAAEKGAJGBNEBJAPPCIILOHNFAECJHHPFHND[2];
			for (i = 0; i < 2; i++)
			{
				PairD[i] = new FAAEKGAJGBNEBJAPPCIILOHNFAECJHHPFHND(reader);
			}

			// The three sets and the entries each hold twelve sub-records, read in index order
			// from zero to eleven.
			SetA = new KDIPIJNNFEGGAKLPEMNBEBHHANLMCPGAIJNH[12];
			for (i = 0; i < 12; i++)
			{
				SetA[i] = new KDIPIJNNFEGGAKLPEMNBEBHHANLMCPGAIJNH(reader);
			}

			SetB = new EMGCLIDLBGJPGNADOBJNNPAGKGODLAIOCKJN[12];
			for (i = 0; i < 12; i++)
			{
				SetB[i] = new EMGCLIDLBGJPGNADOBJNNPAGKGODLAIOCKJN(reader);
			}

			SetC = new EELDPFADPCENCAGHLOCEOGGAFLPNACGBDOMB[12];
			for (i = 0; i < 12; i++)
			{
				SetC[i] = new EELDPFADPCENCAGHLOCEOGGAFLPNACGBDOMB(reader);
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
			LKMJCALAIHLDFAKKONKPOLKMCJLNPEMAFFIC.ENHFBPMCIEDGKKINDENIMFGMOAAEPHHNOPAJ.ONGLHDOJKFGMEFMJPNHMHLEJOJDCDIAJFEMB();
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
