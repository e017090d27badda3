/*
 * Handler signature for the start of a two-finger swipe, receiving obj3D, obj2D and the Gesture.
 */
using System.Collections;

public delegate void EVENT_SwipeStart2Fingers(Hashtable obj3D, Hashtable obj2D, Gesture g);
