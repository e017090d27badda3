/*
 * Handler signature for a touch start, receiving obj3D, obj2D and the Gesture.
 */
using System.Collections;

public delegate void EVENT_TouchStart(Hashtable obj3D, Hashtable obj2D, Gesture g);
