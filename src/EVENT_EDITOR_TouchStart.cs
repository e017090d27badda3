/*
 * Editor counterpart of the touch-start handler signature, with obj3D, obj2D and the Gesture.
 */
using System.Collections;

public delegate void EVENT_EDITOR_TouchStart(Hashtable obj3D, Hashtable obj2D, Gesture g);
