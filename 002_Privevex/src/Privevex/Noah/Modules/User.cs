using System.Collections.Generic;
using Privevex.Noah.ClientIF;
using log4net;
using NoahDataInterfaces;
using NOAHErrorLib;
using System;

namespace Privevex.Noah.Modules
{
  public class User
  {
    private static readonly ILog Logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

    private string _initials;
    private string _name;
    private byte[] _setupBlob;

    internal readonly IUser _user;

    /// <summary>
    /// Despite the name, a key here means the field has been loaded or set, so its getter no longer
    /// queries _user.
    /// </summary>
    private readonly Dictionary<string, bool> _modifiedFields;

    internal User()
    {
      _modifiedFields = new Dictionary<string, bool>();
    }

    internal User(IUser user)
    {
      _modifiedFields = new Dictionary<string, bool>();
      _user = user;
    }

    private static ModuleNoahClientProcess CurrentSession
    {
      get { return ModuleProcessHolder.GetInstance(); }
    }

    /// <summary> 
    /// user initials
    /// </summary>
    public System.String Initials
    {
      get
      {
        if (!_modifiedFields.ContainsKey("Initials"))
        {
          _initials = (System.String) _user.UserInitials(CurrentSession.InstanceId);
          _modifiedFields["Initials"] = true;
        }
        return _initials;
      }
      internal set
      {
        _initials = value;
        _modifiedFields["Initials"] = true;  
      }
    }
    /// <summary> 
    /// string user name
    /// </summary>
    public System.String Name
    {
      get
      {
        if (!_modifiedFields.ContainsKey("Name"))
        {
          _name = (System.String) _user.UserName(CurrentSession.InstanceId);
          _modifiedFields["Name"] = true;
        }
        return _name;
      }
      internal set
      {
        _name = value;
        _modifiedFields["Name"] = true;
      }
    }
    /// <summary>  
    /// user setup
    /// </summary>
    public byte[] GetSetupData()
    {
      if (!_modifiedFields.ContainsKey("SetupBlob"))
      {
        try
        {
          _setupBlob = (byte[]) _user.GetUserSetup(CurrentSession.InstanceId, CurrentSession.ModuleId);
          _modifiedFields["SetupBlob"] = true;
        }
        catch (NoahDatabaseException ndex)
        {
          // A missing setup record is cached as null, so later calls skip the database; any other
          // database error is rethrown and nothing is cached.
          if ((int) ndex.Error == (int) NOAHErrorType.USER_NO_SETUP)
          {
            _modifiedFields["SetupBlob"] = true;
            _setupBlob = null;
          }
          else
          {
            throw;
          }
        }
      }

      // Returns a copy, so a caller who edits the returned array does not change the cached setup.
      // After a USER_NO_SETUP result this is null, while SetSetupData(null) stores an empty array
      // instead.
      return (_setupBlob != null) ? (byte[]) _setupBlob.Clone() : null;
    }

    public void SetSetupData(byte[] data)
    {
      SetSetupData(data, false);
    }

    /// <summary>
    /// With localOnly true, only the cache is updated and nothing is written through _user. The
    /// size check runs before the copy, so an oversized array leaves the cached setup unchanged.
    /// </summary>
    internal void SetSetupData(byte[] data, bool localOnly)
    {
      byte[] setup;

      if (data != null)
      {
        int setupLength = data.Length;
        if (setupLength > CurrentSession.NoahProperties.MaxSetupBlobSize)
        {
          Logger.Error(Resources.User_SETUP_EXCEEDED);
          throw new System.ArgumentException(Resources.User_SETUP_EXCEEDED);
        }
      }

      if (data != null)
      {
        // Copies the array so later edits by the caller cannot reach the cache or the stored
        // setup.
        setup = (byte[])data.Clone();
      }
      else
      {
        setup = new byte[0];
      }

      if (!localOnly)
      {
        _user.PutUserSetup(CurrentSession.InstanceId, CurrentSession.ModuleId, setup);
      }
      // The cache is updated only after PutUserSetup returns, so a failed write keeps the previous
      // value.
      _setupBlob = setup;
      _modifiedFields["SetupBlob"] = true;
    }
  }
}
