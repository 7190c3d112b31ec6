namespace bravobex.Adapters
{
    /// <summary>
    /// Группы устройств (GroupNumber): датчики Игла создаются в группе 1 (CIglaDecoder)
    /// Device groups (GroupNumber): the Igla sensors are created in group 1 (CIglaDecoder).
    /// </summary>
    public enum DeviceGroups
    {
        SENSOR_GROUP = 1
    }
}
