/*
 * Serializable wrapper that holds the list of saved item records.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[System.Serializable]
public class SaveDataList
{
    [SerializeField]
    public List<SaveData> elements;
}
