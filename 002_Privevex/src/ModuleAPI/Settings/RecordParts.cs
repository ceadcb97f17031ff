using System.IO;
namespace ModuleAPI.Settings
{
	// The sub-records of RecordSet and RecordEntry. Each one reads no bytes from the reader it is
	// given.

	internal struct EntryItemPart
	{
		/// <summary>
		/// No bytes are consumed here, so the reader stays where it was and whatever the caller
		/// reads next starts at this part's position.
		/// </summary>
		internal EntryItemPart(BinaryReader reader)
		{
		}
	}

	internal struct GroupAPart
	{
		internal GroupAPart(BinaryReader reader)
		{
		}
	}

	internal struct GroupBPart
	{
		internal GroupBPart(BinaryReader reader)
		{
		}
	}

	internal struct GroupCPart
	{
		internal GroupCPart(BinaryReader reader)
		{
		}
	}

	internal struct SingleAPart
	{
		internal SingleAPart(BinaryReader reader)
		{
		}
	}

	internal struct SingleBPart
	{
		internal SingleBPart(BinaryReader reader)
		{
		}
	}

	internal struct PairAPart
	{
		internal PairAPart(BinaryReader reader)
		{
		}
	}

	internal struct PairBPart
	{
		internal PairBPart(BinaryReader reader)
		{
		}
	}

	internal struct PairCPart
	{
		internal PairCPart(BinaryReader reader)
		{
		}
	}

	internal struct PairDPart
	{
		internal PairDPart(BinaryReader reader)
		{
		}
	}

	internal struct SetAPart
	{
		internal SetAPart(BinaryReader reader)
		{
		}
	}

	internal struct SetBPart
	{
		internal SetBPart(BinaryReader reader)
		{
		}
	}

	internal struct SetCPart
	{
		internal SetCPart(BinaryReader reader)
		{
		}
	}
}
