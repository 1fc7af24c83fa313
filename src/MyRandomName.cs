/*
 * Builds random person names from boy, girl and surname lists read from a JSON text asset. It uses
 * a caller-supplied System.Random, so the results follow that generator's seed. Generate picks a
 * first name, optional middle names or initials, and a surname, in first-last or last-first order.
 * RandomNames repeats it, drawing sex, initials and the middle-name count at random wherever the
 * caller leaves them unfixed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// MyRandomName의 Constructor는 Random으로 정적으로 생성하기.
public class MyRandomName {

    System.Random rand;

    List<string> Male;
    List<string> Female;
    List<string> Last;

    /// <summary>
    /// Holds the parsed arrays only until the constructor copies them into the lists.
    /// </summary>
    class NameList {
        public NameList() {
            boys = new string[0];
            girls = new string[0];
            last = new string[0];
        }
        public string[] boys { get; set; }
        public string[] girls { get; set; }
        public string[] last { get; set; }
    }

    public MyRandomName(System.Random rand) {
        string targetText = MyGameManager.GetRandomNameAsset();
        NamesJSON jsonName = JsonUtility.FromJson<NamesJSON>(targetText);
        this.rand = rand;
        NameList name = new NameList();
        name.boys = jsonName.boys;
        name.girls = jsonName.girls;
        name.last = jsonName.last;
        // If any parsed array is empty, Generate fails: Next(0) returns 0, and indexing an empty
        // list throws.
        Male = new List<string>(name.boys);
        Female = new List<string>(name.girls);
        Last = new List<string>(name.last);
    }

    /// <summary>
    /// Either first, middle and last name, or last, first and middle name, picked at random.
    /// </summary>
    public string Generate(Sex sex, int middle = 0, bool isInital = false) {
        // Any Sex value other than Male uses the female list.
        string first = sex == Sex.Male ? Male[rand.Next(Male.Count)] : Female[rand.Next(Female.Count)];
        string last = Last[rand.Next(Last.Count)];

        List<string> mid = new List<string>();
        for (int i = 0; i < middle; i++) {
            if (isInital) {
                // Each initial is one uppercase letter and a dot, e.g. "K.". Next(0, 26) covers
                // all 26 letters.
                mid.Add("" + "ABCDEFGHIJKLMNOPQRSTUVWXYZ"[rand.Next(0, 26)] + ".");
            }
            else {
                mid.Add(sex == Sex.Male ? Male[rand.Next(Male.Count)] : Female[rand.Next(Female.Count)]);
            }
        }

        var name = new System.Text.StringBuilder();
        // With one initial this gives "First K. Last" on 0 and "Last First K." on 1.
        if (rand.Next(2) == 0) {   //서양식
            name.Append(first + " ");
            foreach (string m in mid) name.Append(m + " ");
            name.Append(last);
        }    
        else {   //동방식
            name.Append(last + " " + first);
            foreach (string m in mid) name.Append(" " + m);
        }
        return name.ToString();
    }

    public List<string> RandomNames(int number, int maxMiddleNames, Sex? sex = null, bool? initials = null) {
        List<string> lst = new List<string>();

        for (int i = 0; i < number; i++) {
            if (sex != null && initials != null) {
                // The middle-name count is drawn from 0 to maxMiddleNames inclusive, because
                // Next's upper bound is exclusive; e.g. a max of 2 gives 0, 1 or 2.
                lst.Add(Generate((Sex)sex, rand.Next(0, maxMiddleNames + 1), (bool)initials));
            }
            else if (sex != null) {
                bool randInit = rand.Next(0, 2) == 0 ? false : true;
                lst.Add(Generate((Sex)sex, rand.Next(0, maxMiddleNames + 1), randInit));
            }
            else if (initials != null) {
                // Casting 0 or 1 means only Sex's first two values are ever drawn.
                Sex randSex = (Sex)rand.Next(0, 2);
                lst.Add(Generate(randSex, rand.Next(0, maxMiddleNames + 1), (bool)initials));
            }
            else {
                Sex randSex = (Sex)rand.Next(0, 2);
                bool randInit = rand.Next(0, 2) == 0 ? false : true;
                lst.Add(Generate(randSex, rand.Next(0, maxMiddleNames + 1), randInit));
            }
        }
        return lst;
    }
}
