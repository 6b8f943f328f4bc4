using System;

/// <summary>
/// Keeps the snapshot of a table taken at load; a later check against changed data runs the callback.
/// </summary>
public class ValidCheck
{
    private readonly string snapshot;

    public ValidCheck(string data)
    {
        snapshot = data;
    }

    public bool CheckValid(string data, Action onInvalid)
    {
        if (snapshot == data)
            return true;

        onInvalid();
        return false;
    }
}
