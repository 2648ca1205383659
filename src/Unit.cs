/*
 * One unit as parsed from a JSON reply, with its lesson count as text.
 */
using System;

[Serializable]
public class Unit
{
    public string unit_id;
    public string name;
    public string description;
    public string LessonCount;
}
