/*
 * Handler signature for a swipe in progress, receiving obj3D, obj2D and the Gesture.
 */
using System.Collections;

public delegate void EVENT_Swipe(Hashtable obj3D, Hashtable obj2D, Gesture g);
