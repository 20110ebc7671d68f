/// <summary>
/// Two impact strengths, light and medium, for haptic feedback.
/// </summary>
public enum HapticType
{
    ImpactLight,
    ImpactMedium
}
