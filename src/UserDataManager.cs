/*
 * Owns the player's persistent user data and last-played data. On initialisation it fills both
 * from a default asset, then loads a JSON file over them. The file is read from the new user
 * folder, or else from the old folder, in which case it is re-saved to the new location.
 * Afterwards it makes sure the stored character index is valid. Saving wraps both values in a
 * temporary asset, serialises it to pretty-printed JSON and writes it through
 * ZS_SkillContainer.Write. Failures are reported as a false return rather than thrown. The Update
 * methods replace one value and save at once.
 */
using System;
using System.IO;
using UnityEngine;

public class UserDataManager : SimpleSingleton<UserDataManager>
{
    private static UserDataScriptable defaultUserData;

    private UserData userData;
    private UserDataLast lastPlayed;

    public UserData UserData { get => userData; }
    public UserDataLast LastPlayed { get => lastPlayed; }

    protected override void OnInitialise()
    {
        base.OnInitialise();

        // Defaults are copied first, so any fields missing from the file keep their default values
        // after the overwrite.
        defaultUserData = Resources.Load<UserDataScriptable>("Options/DefaultUserData");
        userData = defaultUserData.userData;
        lastPlayed = defaultUserData.lastPlayed;

        // Loading must come before the index check, so that an index read from the file is
        // validated too.
        bool hasUserData = LoadData();

        ZS_PlayerBodyInfo[] infos = ZS_GlobalList.GetAllPlayerChars();

        // The index must lie from 0 up to the character count. For example, with 3 characters a
        // stored 5 or -1 is replaced by a random pick from 0 to the count.
        if (UserData.lastSelectedCharacter < 0 || UserData.lastSelectedCharacter >= infos.Length)
        {
            userData.lastSelectedCharacter = RandWrapper.RandomExclusive(0, infos.Length);
        }

        // A save happens whenever LoadData returns false: when there is no file, or when the file
        // was empty or failed to parse. In the last two cases it overwrites that file's location
        // with the current data.
        if (!hasUserData)
        {
            SaveData();
        }
    }

    #region  UserDataPath_Constant_Properties
    private static string SavePathFolderNew { get => PlatformIntegration.Instance.GetUserFolderNew(); }
    private static string SavePathFile { get => "UserData.json"; }

    /// <summary>
    /// The combined path is cached statically, so the platform folder is queried only once per run.
    /// </summary>
    private static string sSavePathFullNew;
    private static string SavePathFullNew
    {
        get
        {
            if (sSavePathFullNew == null)
            {
                sSavePathFullNew = Path.Combine(SavePathFolderNew, SavePathFile);
            }

            return sSavePathFullNew;
        }
    }

    private static string SavePathFolderOld { get => PlatformIntegration.Instance.GetUserFolderOld(); }

    private static string sSavePathFullOld;
    private static string SavePathFullOld
    {
        get
        {
            if (sSavePathFullOld == null)
            {
                sSavePathFullOld = Path.Combine(SavePathFolderOld, SavePathFile);
            }

            return sSavePathFullOld;
        }
    }
    #endregion

    #region SAVE
    public bool SaveData()
    {
        ZS_SkillContainer.SaveState state;

        try
        {
            state = SaveDataInternal();
        }
        catch (IOException e)
        {
            // An HResult of 112 is treated as a full disk, and that case is not logged.
            if (e.HResult == 112)
            {
                state = ZS_SkillContainer.SaveState.DiskFull;
            }
            else
            {
                DebugWrapper.LogException("Failed to make a save with this exception\n" + e.ToString());
                state = ZS_SkillContainer.SaveState.UnknownFail;
            }
        }
        catch (Exception e)
        {
            DebugWrapper.LogException("Failed to make a save with this exception\n" + e.ToString());
            state = ZS_SkillContainer.SaveState.UnknownFail;
        }

        // Returns true only on success. No exception escapes this method.
        return state == ZS_SkillContainer.SaveState.Success;
    }

    private ZS_SkillContainer.SaveState SaveDataInternal()
    {
        // A fresh asset instance is built because JsonUtility serialises an object's fields, not
        // two loose values.
        UserDataScriptable containerToSave = ScriptableObject.CreateInstance<UserDataScriptable>();
        containerToSave.userData = this.userData;
        containerToSave.lastPlayed = this.lastPlayed;

        string savable = JsonUtility.ToJson(containerToSave, true);
        // Always writes to the new location, even when the data came from the old one.
        ZS_SkillContainer.Write(SavePathFolderNew, SavePathFullNew, savable.ToCharArray());

        return ZS_SkillContainer.SaveState.Success;
    }
    #endregion

    #region LOAD
    public bool LoadData()
    {
        bool hasSwitchedRawImage = false;
        string path;

        // The new file wins. The old file is read only if the new one does not exist.
        if (File.Exists(SavePathFullNew))
        {
            path = SavePathFullNew;
        }
        else if (File.Exists(SavePathFullOld))
        {
            path = SavePathFullOld;
            hasSwitchedRawImage = true;
        }
        else
        {
            return false;
        }

        bool isSuccess = LoadInternal(path);

        // This migration re-save runs even if parsing the old file failed, in which case the
        // current data is written to the new path.
        if (hasSwitchedRawImage)
        {
            SaveData();
        }

        return isSuccess;
    }

    private bool LoadInternal(string path)
    {
        string serialised = File.ReadAllText(path);

        // An empty file returns false and leaves the current data untouched.
        if (serialised.Length == 0)
        {
            return false;
        }

        UserDataScriptable containerToLoad = ScriptableObject.CreateInstance<UserDataScriptable>();
        // The container is seeded with the current data so that FromJsonOverwrite only replaces
        // keys present in the file.
        containerToLoad.userData = this.userData;
        containerToLoad.lastPlayed = this.lastPlayed;

        try
        {
            JsonUtility.FromJsonOverwrite(serialised, containerToLoad);
            this.userData = containerToLoad.userData;
            this.lastPlayed = containerToLoad.lastPlayed;
        }
        catch (ArgumentException e)
        {
            DebugWrapper.LogException("Failed to parse the user data because of error:\n" + e.ToString());
            return false;
        }

        return true;
    }
    #endregion

    /// <summary>
    /// Replaces the stored data and writes it to disk immediately. The result of the save is
    /// ignored.
    /// </summary>
    public void UpdateSaveData(UserData userData)
    {
        this.userData = userData;
        this.SaveData();
    }

    public void UpdateLastPlayedData(UserDataLast userData)
    {
        this.lastPlayed = userData;
        this.SaveData();
    }
}
