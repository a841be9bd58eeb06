using UnityEngine;

// Empty on purpose: nothing calls a member; it only sits on its object in the scene, which GameController references.
public class RateUsDialog : MonoBehaviour { }
