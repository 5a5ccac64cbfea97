// Stand-in for NGUI's widgets: only the members this project calls.
using UnityEngine;

public class UISprite : MonoBehaviour { }

public class UITexture : MonoBehaviour { public Texture mainTexture; }
