using System;
using UnityEngine;

/// <summary>
/// A tuning value read from a database entry. Without an entry it is the default value it is
/// declared with. Setting the value in code overrides both for this instance only, and IsSet tells
/// whether that happened.
/// </summary>
[Serializable]
public class DatabaseValue<TDatabase, TValue> where TDatabase : DatabaseScriptableValue<TValue>
{
    [SerializeField]
    private TDatabase database;

    [SerializeField]
    private TValue defaultValue;

    [NonSerialized]
    private bool isSet;

    [NonSerialized]
    private TValue setValue;

    public DatabaseValue()
    {
    }

    public DatabaseValue(TValue defaultValue)
    {
        this.defaultValue = defaultValue;
    }

    protected virtual TDatabase Database { get { return database; } }

    public bool IsSet { get { return isSet; } }

    public TValue value
    {
        get
        {
            if (isSet)
            {
                return setValue;
            }
            TDatabase entry = Database;
            return entry != null ? entry.Value : defaultValue;
        }
        set
        {
            setValue = value;
            isSet = true;
        }
    }

    public static implicit operator TValue(DatabaseValue<TDatabase, TValue> databaseValue)
    {
        return databaseValue == null ? default(TValue) : databaseValue.value;
    }

    public override string ToString()
    {
        TValue current = value;
        return current == null ? "" : current.ToString();
    }
}

/// <summary>
/// The newer form: the entry is found by its path through the DatabaseManager instead of being
/// referenced directly, so entries made for sub-settings need no link in the asset.
/// </summary>
[Serializable]
public class DatabaseValueNew<TDatabase, TValue> : DatabaseValue<TDatabase, TValue> where TDatabase : DatabaseScriptableValue<TValue>
{
    [SerializeField]
    private string path;

    public DatabaseValueNew()
    {
    }

    public DatabaseValueNew(string path, TValue defaultValue) : base(defaultValue)
    {
        this.path = path;
    }

    public string Path { get { return path; } }

    protected override TDatabase Database { get { return DatabaseManager.Find<TDatabase>(path); } }
}

[Serializable] public class DatabaseValueFloat : DatabaseValue<DatabaseScriptableValueFloat, float> { }
[Serializable] public class DatabaseValueInt : DatabaseValue<DatabaseScriptableValueInt, int> { }
[Serializable] public class DatabaseValueBool : DatabaseValue<DatabaseScriptableValueBool, bool> { }
[Serializable] public class DatabaseValueString : DatabaseValue<DatabaseScriptableValueString, string> { }

[Serializable] public class DatabaseValueFloatNew : DatabaseValueNew<DatabaseScriptableValueFloat, float> { }
[Serializable] public class DatabaseValueIntNew : DatabaseValueNew<DatabaseScriptableValueInt, int> { }
[Serializable] public class DatabaseValueBoolNew : DatabaseValueNew<DatabaseScriptableValueBool, bool> { }
