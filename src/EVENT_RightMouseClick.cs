/*
 * Right-click handler signature; like the left-click one it carries only obj3D and obj2D, with no
 * Gesture.
 */
using System.Collections;

public delegate void EVENT_RightMouseClick(Hashtable obj3D, Hashtable obj2D);
