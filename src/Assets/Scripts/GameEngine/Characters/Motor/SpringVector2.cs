/*
 * Serializable placeholder for a two-dimensional spring; it holds no data.
 */
using System;

[Serializable]
public class SpringVector2
{
}
