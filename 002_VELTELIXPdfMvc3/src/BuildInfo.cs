/*
 * Exposes one fixed build timestamp through a public static field.
 */
using System;

internal class BuildInfo
{
    public static DateTime Build_Date = new DateTime(2014, 1, 31, 15, 17, 12);
}
