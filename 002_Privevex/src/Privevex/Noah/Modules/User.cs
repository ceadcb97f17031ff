/*
 * Wraps a user record and lazily reads its initials, name and setup blob from the underlying IUser
 * on first access. Each value is cached and its key recorded in a loaded-properties dictionary, so
 * later reads skip the query. The setup blob is read and written per module, using the instance
 * and module ids from the shared client process holder. Setters also mark a field as loaded, so a
 * locally set value is never replaced by a later fetch.
 */
using System.Collections.Generic;
using Privevex.Noah.ClientIF;
using log4net;
using NoahDataInterfaces;
using NOAHErrorLib;

namespace Privevex.Noah.Modules
{
  public class User
  {
    private static readonly ILog Logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

    private string _initials;
    private string _name;
    private byte[] _setupBlob;

    /// <summary>
    /// Only the IUser constructor assigns this, so with the parameterless constructor every field
    /// must be set before it is read.
    /// </summary>
    internal readonly IUser _user;

    /// <summary>
    /// A key here means the field has been loaded or set, so its getter no longer queries _user.
    /// </summary>
    private readonly Dictionary<string, bool> _loadedProperties;

    internal User()
    {
      _loadedProperties = new Dictionary<string, bool>();
    }

    internal User(IUser user)
    {
      _loadedProperties = new Dictionary<string, bool>();
      _user = user;
    }

    private static ModuleNoahClientProcess ClientCore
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
        if (!_loadedProperties.ContainsKey("Initials"))
        {
          _initials = (System.String) _user.UserInitials(ClientCore.InstanceId);
          _loadedProperties["Initials"] = true;
        }
        return _initials;
      }
      internal set
      {
        _initials = value;
        _loadedProperties["Initials"] = true;  
      }
    }
    /// <summary> 
    /// string user name
    /// </summary>
    public System.String Name
    {
      get
      {
        if (!_loadedProperties.ContainsKey("Name"))
        {
          _name = (System.String) _user.UserName(ClientCore.InstanceId);
          _loadedProperties["Name"] = true;
        }
        return _name;
      }
      internal set
      {
        _name = value;
        _loadedProperties["Name"] = true;
      }
    }
    /// <summary>  
    /// user setup
    /// </summary>
    public byte[] GetSetupData()
    {
      if (!_loadedProperties.ContainsKey("SetupBlob"))
      {
        try
        {
          _setupBlob = (byte[]) _user.GetUserSetup(ClientCore.InstanceId, ClientCore.ModuleId);
          _loadedProperties["SetupBlob"] = true;
        }
        catch (NoahDatabaseException exc)
        {
          // A missing setup counts as a loaded empty result: null is cached and later calls return
          // it without querying. Any other database error is rethrown and leaves the field
          // unloaded, so the next call queries again.
          if ((int) exc.Error == (int) NOAHErrorType.USER_NO_SETUP)
          {
            _loadedProperties["SetupBlob"] = true;
            _setupBlob = null;
          }
          else
          {
            throw;
          }
        }
      }

      // Callers get a copy and cannot alter the cached blob.
      return (_setupBlob != null) ? (byte[]) _setupBlob.Clone() : null;
    }

    public void SetSetupData(byte[] data)
    {
      SetSetupData(data, false);
    }

    internal void SetSetupData(byte[] data, bool localOnly)
    {
      byte[] setup;

      if (data != null)
      {
        int setupLength = data.Length;
        // Oversized data is rejected before anything is copied or written, leaving the cached blob
        // unchanged.
        if (setupLength > ClientCore.NoahProperties.MaxSetupBlobSize)
        {
          Logger.Error(Resources.User_SETUP_EXCEEDED);
          throw new System.ArgumentException(Resources.User_SETUP_EXCEEDED);
        }
      }

      if (data != null)
      {
        setup = (byte[])data.Clone();
      }
      else
      {
        // Null becomes a zero-length array, so after SetSetupData(null), GetSetupData returns an
        // empty array rather than null.
        setup = new byte[0];
      }

      if (!localOnly)
      {
        _user.PutUserSetup(ClientCore.InstanceId, ClientCore.ModuleId, setup);
      }
      // The cache changes only after PutUserSetup returns, so a failed write keeps the previous
      // value.
      _setupBlob = setup;
      _loadedProperties["SetupBlob"] = true;
    }
  }
}
