/// <summary>
/// Callback signature that receives the eAssaultGUIState phase an AI assault animation has reached.
/// </summary>
public delegate void EVENT_ASSAULT_AI_ANIM_END(eAssaultGUIState phase);
