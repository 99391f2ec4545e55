/*
 * Holds a pilot's name, skill list and a ObmelorDictionary keyed by Skill; the constructor starts
 * both collections empty.
 */
using System.Collections.Generic;
using UnityEngine;

public class Pilot
{
    public string name;
    public List<Skill> skills;
    public ObmelorDictionary<Skill, int> skillsInActive;

    public Pilot()
    {
        skills = new List<Skill>();
        skillsInActive = new ObmelorDictionary<Skill, int>();
    }
}
