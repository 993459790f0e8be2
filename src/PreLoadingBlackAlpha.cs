/*
 * Input-receiving layer with no behaviour of its own; EndLevel pushes it on top while an
 * interstitial plays.
 */
using UnityEngine;

public class PreLoadingBlackAlpha : IInputReceivable
{
}
