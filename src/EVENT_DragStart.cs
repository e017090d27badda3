/*
 * Handler signature for the start of a drag, receiving obj3D, obj2D and the Gesture.
 */
using System.Collections;

public delegate void EVENT_DragStart(Hashtable obj3D, Hashtable obj2D, Gesture g);
