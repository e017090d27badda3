/*
 * Handler signature for the end of a pinch, receiving obj3D, obj2D and the Gesture.
 */
using System.Collections;

public delegate void EVENT_PinchEnd(Hashtable obj3D, Hashtable obj2D, Gesture g);
