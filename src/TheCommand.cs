using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A console command: given the words after its name, returns the lines to print (or null).
/// </summary>
public delegate List<GUIContent> TheCommand(string[] args);
