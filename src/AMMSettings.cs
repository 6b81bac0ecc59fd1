/*
 * Holds the build's version number as a compile-time string constant.
 */
using UnityEngine;

public class AMMSettings{

    public const string VERSION_NUMBER = "1.7";
    
}
