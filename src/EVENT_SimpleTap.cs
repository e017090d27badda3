/*
 * Handler signature for a simple tap, receiving obj3D, obj2D and the Gesture.
 */
using System.Collections;

public delegate void EVENT_SimpleTap(Hashtable obj3D, Hashtable obj2D, Gesture g);
