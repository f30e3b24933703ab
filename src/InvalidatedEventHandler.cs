/*
 * Invalidation callback carrying the IStorable sender and EventArgs.
 */
using Assets.Scripts.Core;
using System;

public delegate void InvalidatedEventHandler(IStorable sender, EventArgs e);
