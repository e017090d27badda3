/*
 * Handler signature for the start of a swipe, receiving obj3D, obj2D and the Gesture.
 */
using System.Collections;

public delegate void EVENT_SwipeStart(Hashtable obj3D, Hashtable obj2D, Gesture g);
