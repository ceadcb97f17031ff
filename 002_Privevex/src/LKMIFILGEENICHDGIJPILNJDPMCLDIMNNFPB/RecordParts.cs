using System.IO;
namespace LKMIFILGEENICHDGIJPILNJDPMCLDIMNNFPB
{
	// The sub-records of RecordSet and RecordEntry. Their byte layouts are not known, and none is
	// made up: each one reads no bytes from the reader it is given.

	internal struct JPHKEEKLMNGDKGBHMAOFKIBNCKIMJGMAMKFJ
	{
		internal JPHKEEKLMNGDKGBHMAOFKIBNCKIMJGMAMKFJ(BinaryReader reader)
		{
		}
	}

	internal struct LOHCKBPDCNJNOPNIJFOFAIODKGABNNLLOOOL
	{
		internal LOHCKBPDCNJNOPNIJFOFAIODKGABNNLLOOOL(BinaryReader reader)
		{
		}
	}

	internal struct LHFALHBICPNFBHIJDNNCJOGPMNEHOAMHAMLH
	{
		internal LHFALHBICPNFBHIJDNNCJOGPMNEHOAMHAMLH(BinaryReader reader)
		{
		}
	}

	internal struct BNKHJIMDNHDPJOKPAJPHIMHFGLNDBOPPGGFP
	{
		internal BNKHJIMDNHDPJOKPAJPHIMHFGLNDBOPPGGFP(BinaryReader reader)
		{
		}
	}

	internal struct HNAAKOHDEPBHNOEHOFJKLALIEIPGPKHEFIKG
	{
		internal HNAAKOHDEPBHNOEHOFJKLALIEIPGPKHEFIKG(BinaryReader reader)
		{
		}
	}

	internal struct LKPLFDBBFDCIEBBKFCIENMKOBBPLIIPFOHII
	{
		internal LKPLFDBBFDCIEBBKFCIENMKOBBPLIIPFOHII(BinaryReader reader)
		{
		}
	}

	internal struct LDJNLHLNIKFKDLADLLJABEPBECNJIPCOGJHO
	{
		internal LDJNLHLNIKFKDLADLLJABEPBECNJIPCOGJHO(BinaryReader reader)
		{
		}
	}

	internal struct KEMGHFBDPBJDCENIJMFLCKOJCLCPCOBHMJEL
	{
		internal KEMGHFBDPBJDCENIJMFLCKOJCLCPCOBHMJEL(BinaryReader reader)
		{
		}
	}

	internal struct HBPKLKFEKEPBCKIEPMNHPLCJDJCOKBDBHNDP
	{
		internal HBPKLKFEKEPBCKIEPMNHPLCJDJCOKBDBHNDP(BinaryReader reader)
		{
		}
	}

	internal struct FAAEKGAJGBNEBJAPPCIILOHNFAECJHHPFHND
	{
		internal FAAEKGAJGBNEBJAPPCIILOHNFAECJHHPFHND(BinaryReader reader)
		{
		}
	}

	internal struct KDIPIJNNFEGGAKLPEMNBEBHHANLMCPGAIJNH
	{
		internal KDIPIJNNFEGGAKLPEMNBEBHHANLMCPGAIJNH(BinaryReader reader)
		{
		}
	}

	internal struct EMGCLIDLBGJPGNADOBJNNPAGKGODLAIOCKJN
	{
		internal EMGCLIDLBGJPGNADOBJNNPAGKGODLAIOCKJN(BinaryReader reader)
		{
		}
	}

	internal struct EELDPFADPCENCAGHLOCEOGGAFLPNACGBDOMB
	{
		internal EELDPFADPCENCAGHLOCEOGGAFLPNACGBDOMB(BinaryReader reader)
		{
		}
	}
}
