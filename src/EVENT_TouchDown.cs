/*
 * Handler signature for a touch down, receiving obj3D, obj2D and the Gesture.
 */
using System.Collections;

public delegate void EVENT_TouchDown(Hashtable obj3D, Hashtable obj2D, Gesture g);
