/*
 * Handler signature for a double tap, receiving the obj3D and obj2D Hashtables and the Gesture.
 */
using System.Collections;

public delegate void EVENT_DoubleTap(Hashtable obj3D, Hashtable obj2D, Gesture g);
