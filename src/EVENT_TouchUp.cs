/*
 * Handler signature for a touch up, receiving obj3D, obj2D and the Gesture.
 */
using System.Collections;

public delegate void EVENT_TouchUp(Hashtable obj3D, Hashtable obj2D, Gesture g);
