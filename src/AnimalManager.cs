/*
 * Holds a public list of animal strings and has no behaviour of its own.
 */
using UnityEngine;
using System.Collections.Generic;

public class AnimalManager : MonoBehaviour
{
    public List<string> animals;
}
