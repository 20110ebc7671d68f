/*
 * A scene singleton that declares no members beyond what MonoSingleton provides.
 */
using MivoNor.Utils;
using UnityEngine;

public class TopicManager : MonoSingleton<TopicManager> 
{
    
}
