/*
 * Base for sub-setting assets. The inspector context menu calls CreateDatabase, which runs the
 * virtual OnCreateDatabase hook. Subclasses call base first and then register each value with a
 * CreateDatabaseEntry overload for int, bool or float, passing a path, the asset name, an element
 * name and a default.
 */
using UnityEngine;

public class SubSettingContainer : ScriptableObject
{
    [ContextMenu("Crate Database Entries")]
    public void CreateDatabase()
    {
        OnCreateDatabase();
    }

    /// <summary>
    /// The base version does nothing. It is overridden by each subclass that has database values.
    /// </summary>
    protected virtual void OnCreateDatabase()
    {
    }

    private static string DefaultPath()
    {
        return "Assets/Resources/Database/sub-settings/";
    }

    protected void CreateDatabaseEntry(ref DatabaseValueIntNew database, string path, string name, string element, int defaultValue)
    {
    }

    protected void CreateDatabaseEntry(ref DatabaseValueBoolNew database, string path, string name, string element, bool defaultValue)
    {
    }

    protected void CreateDatabaseEntry(ref DatabaseValueFloatNew database, string path, string name, string element, float defaultValue)
    {
    }
}
