//! what the scene before the house leaves for it
public class ApplicationModel
{
    public static int nextFloor;    //! floor the house opens at
    public static float floorX;     //! x the house opens at
}
