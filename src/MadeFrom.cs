/*
 * Records the index of the maker yokai and persists it under one dictionary key. Loading keeps the
 * current value when the key is absent.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MadeFrom : MonoBehaviour, IPersistent
{
    private static string KEY = "maker_index";
    public int yokaiIndex; // Index of the yokai whose shed items are used.

    public void SetMaker(int yokaiIndex)
    {
        this.yokaiIndex = yokaiIndex;
    }

    public void SaveToDictionary(Dictionary<string, object> dictionary)
    {
        // Dictionary.Add throws on a duplicate key, so each item needs its own save dictionary.
        dictionary.Add(KEY, yokaiIndex);
    }

    public void LoadFromDictionary(Dictionary<string, object> dictionary)
    {
        object value;

        if (dictionary.TryGetValue(KEY, out value))
        {
            yokaiIndex = (int)value;
        }
    }
}
