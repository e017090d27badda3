/*
 * Left-click handler signature; unlike the touch handlers it carries only obj3D and obj2D, with no
 * Gesture.
 */
using System.Collections;

public delegate void EVENT_LeftMouseClick(Hashtable obj3D, Hashtable obj2D);
