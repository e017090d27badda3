/*
 * Handler signature for the start of a long tap, receiving obj3D, obj2D and the Gesture.
 */
using System.Collections;

public delegate void EVENT_LongTapStart(Hashtable obj3D, Hashtable obj2D, Gesture g);
