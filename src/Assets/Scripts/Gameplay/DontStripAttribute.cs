/*
 * Attribute with no members or usage restrictions; applying it only marks code.
 */
using System;

public class DontStripAttribute : Attribute
{
}
