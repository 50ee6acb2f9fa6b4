using System;
using System.CodeDom.Compiler;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data.Services.Common;
using System.Runtime.Serialization;

namespace WellaNor.ProfileModel
{
  #region Client Entities

  /// <summary>
  /// Every profile data pairing will start with a profile. This stores a single profile for a user.
  /// </summary>
  [DataServiceKey("Id")]
  [GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
  [Serializable]
  [DataContract(IsReference = true)]
  public class Profile : INotifyPropertyChanged
  {
    #region Property Declarations

    private Int32 _Id;
    private String _UserName;
    private String _ApplicationName;
    private Boolean _IsAnonymous;
    private DateTime _LastActivity;
    private DateTime _LastUpdated;

    [DataMember()]
    public Int32 Id
    {
      get { return _Id; }
      set 
      {
        if (_Id != value) 
        {
          _Id = value;
          this.OnPropertyChanged("Id");
        }
      }
    }

    [DataMember()]
    public String UserName
    {
      get { return _UserName; }
      set 
      {
        if (_UserName != value) 
        {
          _UserName = value;
          this.OnPropertyChanged("UserName");
        }
      }
    }

    [DataMember()]
    public String ApplicationName
    {
      get { return _ApplicationName; }
      set 
      {
        if (_ApplicationName != value) 
        {
          _ApplicationName = value;
          this.OnPropertyChanged("ApplicationName");
        }
      }
    }

    [DataMember()]
    public Boolean IsAnonymous
    {
      get { return _IsAnonymous; }
      set 
      {
        if (_IsAnonymous != value) 
        {
          _IsAnonymous = value;
          this.OnPropertyChanged("IsAnonymous");
        }
      }
    }

    [DataMember()]
    public DateTime LastActivity
    {
      get { return _LastActivity; }
      set 
      {
        if (_LastActivity != value) 
        {
          _LastActivity = value;
          this.OnPropertyChanged("LastActivity");
        }
      }
    }

    [DataMember()]
    public DateTime LastUpdated
    {
      get { return _LastUpdated; }
      set 
      {
        if (_LastUpdated != value) 
        {
          _LastUpdated = value;
          this.OnPropertyChanged("LastUpdated");
        }
      }
    }

    private Collection<ProfileData> _ProfileData = new Collection<ProfileData>();

    [DataMember()]
    public Collection<ProfileData> ProfileData
    {
      get { return _ProfileData; }
      set { if (value != null) {
        _ProfileData = value;
        } }
    }
    
    #endregion

    #region INotifyPropertyChanged Members

    /// <summary>
    /// Event that is called when any property is changed
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Method that is called whenever any property changes
    /// </summary>
    /// <param name="propertyName">Name of property that was changed</param>
    private void OnPropertyChanged(string propertyName)
    {
      if (this.PropertyChanged != null)
      {
        this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
      }
    }

    #endregion

  }

  /// <summary>
  /// ProfileData stores the individual profile data pairing (in the Value property) for individual profiles.
  /// </summary>
  [DataServiceKey("Id")]
  [GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
  [Serializable]
  [DataContract(IsReference = true)]
  public class ProfileData : INotifyPropertyChanged
  {
    #region Property Declarations

    private Int32 _Id;
    private Int32 _ProfileId;
    private String _Key;
    private String _Value;
    private Byte[] _BinaryValue;
    private Boolean _IsOverride;

    [DataMember()]
    public Int32 Id
    {
      get { return _Id; }
      set 
      {
        if (_Id != value) 
        {
          _Id = value;
          this.OnPropertyChanged("Id");
        }
      }
    }

    [DataMember()]
    public Int32 ProfileId
    {
      get { return _ProfileId; }
      set 
      {
        if (_ProfileId != value) 
        {
          _ProfileId = value;
          this.OnPropertyChanged("ProfileId");
        }
      }
    }

    [DataMember()]
    public String Key
    {
      get { return _Key; }
      set 
      {
        if (_Key != value) 
        {
          _Key = value;
          this.OnPropertyChanged("Key");
        }
      }
    }

    [DataMember()]
    public String Value
    {
      get { return _Value; }
      set 
      {
        if (_Value != value) 
        {
          _Value = value;
          this.OnPropertyChanged("Value");
        }
      }
    }

    [DataMember()]
    public Byte[] BinaryValue
    {
      get { return _BinaryValue; }
      set 
      {
        if (_BinaryValue != value) 
        {
          _BinaryValue = value;
          this.OnPropertyChanged("BinaryValue");
        }
      }
    }

    [DataMember()]
    public Boolean IsOverride
    {
      get { return _IsOverride; }
      set 
      {
        if (_IsOverride != value) 
        {
          _IsOverride = value;
          this.OnPropertyChanged("IsOverride");
        }
      }
    }

    #endregion

    #region Navigation Properties

    [DataMember()]
    public Profile Profile
    {
      get; set;
    }

    #endregion

    #region INotifyPropertyChanged Members

    /// <summary>
    /// Event that is called when any property is changed
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Method that is called whenever any property changes
    /// </summary>
    /// <param name="propertyName">Name of property that was changed</param>
    private void OnPropertyChanged(string propertyName)
    {
      if (this.PropertyChanged != null)
      {
        this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
      }
    }

    #endregion

  }

  /// <summary>
  /// The profile default is a default profile schema for a role / group combination.
  /// </summary>
  [DataServiceKey("Id")]
  [GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
  [Serializable]
  [DataContract(IsReference = true)]
  public class ProfileDefault : INotifyPropertyChanged
  {
    #region Property Declarations

    private Int32 _Id;
    private String _RoleName;
    private String _GroupName;
    private String _Description;
    private String _ApplicationName;

    [DataMember()]
    public Int32 Id
    {
      get { return _Id; }
      set 
      {
        if (_Id != value) 
        {
          _Id = value;
          this.OnPropertyChanged("Id");
        }
      }
    }

    /// <summary>
    /// The profile role
    /// </summary>
    [DataMember()]
    public String RoleName
    {
      get { return _RoleName; }
      set 
      {
        if (_RoleName != value) 
        {
          _RoleName = value;
          this.OnPropertyChanged("RoleName");
        }
      }
    }

    /// <summary>
    /// The profile group
    /// </summary>
    [DataMember()]
    public String GroupName
    {
      get { return _GroupName; }
      set 
      {
        if (_GroupName != value) 
        {
          _GroupName = value;
          this.OnPropertyChanged("GroupName");
        }
      }
    }

    /// <summary>
    /// A description of the profile schema
    /// </summary>
    [DataMember()]
    public String Description
    {
      get { return _Description; }
      set 
      {
        if (_Description != value) 
        {
          _Description = value;
          this.OnPropertyChanged("Description");
        }
      }
    }

    /// <summary>
    /// The profile application name
    /// </summary>
    [DataMember()]
    public String ApplicationName
    {
      get { return _ApplicationName; }
      set 
      {
        if (_ApplicationName != value) 
        {
          _ApplicationName = value;
          this.OnPropertyChanged("ApplicationName");
        }
      }
    }

    private Collection<ProfileDataDefault> _ProfileDataDefaults = new Collection<ProfileDataDefault>();

    /// <summary>
    /// Collection of default data entries for this profile default.
    /// </summary>
    [DataMember()]
    public Collection<ProfileDataDefault> ProfileDataDefaults
    {
      get { return _ProfileDataDefaults; }
      set { if (value != null) {
        _ProfileDataDefaults = value;
        } }
    }
    
    #endregion

    #region INotifyPropertyChanged Members

    /// <summary>
    /// Event that is called when any property is changed
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Method that is called whenever any property changes
    /// </summary>
    /// <param name="propertyName">Name of property that was changed</param>
    private void OnPropertyChanged(string propertyName)
    {
      if (this.PropertyChanged != null)
      {
        this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
      }
    }

    #endregion

  }

  /// <summary>
  /// The default key values for the role group combination and template.
  /// </summary>
  [DataServiceKey("Id")]
  [GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
  [Serializable]
  [DataContract(IsReference = true)]
  public class ProfileDataDefault : INotifyPropertyChanged
  {
    #region Property Declarations

    private Int32 _Id;
    private Int32 _ProfileDefaultId;
    private String _Key;
    private String _Value;
    private Byte[] _BinaryValue;
    private Boolean _IsOverrideable;

    [DataMember()]
    public Int32 Id
    {
      get { return _Id; }
      set 
      {
        if (_Id != value) 
        {
          _Id = value;
          this.OnPropertyChanged("Id");
        }
      }
    }

    [DataMember()]
    public Int32 ProfileDefaultId
    {
      get { return _ProfileDefaultId; }
      set 
      {
        if (_ProfileDefaultId != value) 
        {
          _ProfileDefaultId = value;
          this.OnPropertyChanged("ProfileDefaultId");
        }
      }
    }

    /// <summary>
    /// A profile key
    /// </summary>
    [DataMember()]
    public String Key
    {
      get { return _Key; }
      set 
      {
        if (_Key != value) 
        {
          _Key = value;
          this.OnPropertyChanged("Key");
        }
      }
    }

    /// <summary>
    /// The profile value
    /// </summary>
    [DataMember()]
    public String Value
    {
      get { return _Value; }
      set 
      {
        if (_Value != value) 
        {
          _Value = value;
          this.OnPropertyChanged("Value");
        }
      }
    }

    /// <summary>
    /// The encoded binary value
    /// </summary>
    [DataMember()]
    public Byte[] BinaryValue
    {
      get { return _BinaryValue; }
      set 
      {
        if (_BinaryValue != value) 
        {
          _BinaryValue = value;
          this.OnPropertyChanged("BinaryValue");
        }
      }
    }

    /// <summary>
    /// True if this value can be overridden in ProfileData
    /// </summary>
    [DataMember()]
    public Boolean IsOverrideable
    {
      get { return _IsOverrideable; }
      set 
      {
        if (_IsOverrideable != value) 
        {
          _IsOverrideable = value;
          this.OnPropertyChanged("IsOverrideable");
        }
      }
    }

    #endregion

    #region Navigation Properties

    [DataMember()]
    public ProfileDefault ProfileDefault
    {
      get; set;
    }

    #endregion

    #region INotifyPropertyChanged Members

    /// <summary>
    /// Event that is called when any property is changed
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Method that is called whenever any property changes
    /// </summary>
    /// <param name="propertyName">Name of property that was changed</param>
    private void OnPropertyChanged(string propertyName)
    {
      if (this.PropertyChanged != null)
      {
        this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
      }
    }

    #endregion

  }
  #endregion

}
