/// <summary>
/// What the profile select page shows of each save slot: whether it holds a game, how far each
/// episode was played and at which difficulty. Read from the stored saves, and kept in step when a
/// slot is started or deleted.
/// </summary>
public class UIMainMenuSaveDataManager
{
    public class SaveData
    {
        public bool exists;
        public float progressEpisode1;
        public float progressEpisode2;
        public float progressEpisode3;
        public float progressEpisode4;
        public float progressEpisode5;
        public Difficulty currentDifficulty = Difficulty.Normal;

        public void CreateNew()
        {
            exists = true;
            SetProgress(ProgressionDatabase.EChapter.CH1);
        }

        public void Delete()
        {
            exists = false;
            SetProgress(ProgressionDatabase.EChapter.CH1);
            currentDifficulty = Difficulty.Normal;
        }

        /// <summary>
        /// Episodes before the current chapter are played through; the others are not.
        /// </summary>
        public void SetProgress(ProgressionDatabase.EChapter currentChapter)
        {
            progressEpisode1 = currentChapter > ProgressionDatabase.EChapter.CH1 ? 1f : 0f;
            progressEpisode2 = currentChapter > ProgressionDatabase.EChapter.CH2 ? 1f : 0f;
            progressEpisode3 = currentChapter > ProgressionDatabase.EChapter.CH3 ? 1f : 0f;
            progressEpisode4 = currentChapter > ProgressionDatabase.EChapter.CH4 ? 1f : 0f;
            progressEpisode5 = currentChapter > ProgressionDatabase.EChapter.CH5 ? 1f : 0f;
        }
    }

    public SaveData[] saveDatas;

    public UIMainMenuSaveDataManager()
    {
        saveDatas = new SaveData[SaveLoadUtils.MaxUserSlots];
        for (int i = 0; i < saveDatas.Length; ++i)
        {
            saveDatas[i] = new SaveData();
        }
        Refresh(true);
        SaveLoadMgr.OnPostReconcile += Refresh;
    }

    /// <summary>
    /// Reads every slot again from the stored saves.
    /// </summary>
    public void Refresh(bool localFilesChanged)
    {
        if (!localFilesChanged || GlobalSingletonWrapper<SaveLoadMgr>.Instance == null)
        {
            return;
        }

        for (uint slot = 0; slot < saveDatas.Length; ++slot)
        {
            PlayerSaveData playerSaveData = SaveLoadMgr.DeserializePlayerSaveData(slot);
            SaveData saveData = saveDatas[slot];
            saveData.exists = playerSaveData != null;
            if (saveData.exists)
            {
                saveData.currentDifficulty = playerSaveData.Difficulty;
                saveData.SetProgress(playerSaveData.CurrentChapter);
            }
            else
            {
                saveData.Delete();
            }
        }
    }
}
