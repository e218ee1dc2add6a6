using System;
using UnityEngine;

/// <summary>
/// A shared tuning entry: one value under a path such as "game_intro-video_trailer". Every entry that
/// is enabled is known to the DatabaseManager, which finds entries by their path.
/// </summary>
public abstract class DatabaseScriptableValueBase : ScriptableObject
{
    [SerializeField]
    private string path;

    public string Path
    {
        get { return string.IsNullOrEmpty(path) ? name : path; }
        set { path = value; }
    }

    protected void OnEnable()
    {
        DatabaseManager.Register(this);
    }

    protected void OnDisable()
    {
        DatabaseManager.Unregister(this);
    }
}

public abstract class DatabaseScriptableValue<T> : DatabaseScriptableValueBase
{
    [SerializeField]
    private T value;

    public virtual T Value
    {
        get { return value; }
        set { this.value = value; }
    }
}

public class DatabaseScriptableValueFloat : DatabaseScriptableValue<float> { }
public class DatabaseScriptableValueInt : DatabaseScriptableValue<int> { }
public class DatabaseScriptableValueBool : DatabaseScriptableValue<bool> { }
public class DatabaseScriptableValueString : DatabaseScriptableValue<string> { }
