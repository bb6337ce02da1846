/*
 * Holds a callback that takes a string and returns an int, for a named delay.
 */
using System;
using UnityEngine;

/*
 * Delay type
 */
public class Delay
{
    Func<String, int> methodMame;
    public Delay(string name, int timeMills, Func<String,int> methodname)
    {
        this.methodMame = methodname;
    }

}
