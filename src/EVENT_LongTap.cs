/*
 * Handler signature for a long tap, receiving obj3D, obj2D and the Gesture.
 */
using System.Collections;

public delegate void EVENT_LongTap(Hashtable obj3D, Hashtable obj2D, Gesture g);
