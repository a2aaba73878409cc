/*
 * Serializable chapter that holds a list of scenes and a chapter number, which starts at the
 * unnumbered marker -1.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class Chapter
{
    [UnityEngine.SerializeField]
    private int chapterNumber;
    public const int nonNumberedChapter = -1;

    public int ChapterNumber => chapterNumber;

    public List<Scene> scenes;

    public Chapter()
    {
        chapterNumber = nonNumberedChapter;
    }
}
