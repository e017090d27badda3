/*
 * Handler signature for a two-finger cancel, receiving the obj3D and obj2D Hashtables and the
 * Gesture.
 */
using System.Collections;

public delegate void EVENT_Cancel2Fingers(Hashtable obj3D, Hashtable obj2D, Gesture g);
