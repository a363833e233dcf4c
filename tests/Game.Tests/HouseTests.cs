using UnityEngine;
using UnityHost;
using Xunit;

public class HouseTests
{
    [Fact]
    public void TapOnTheDrumBouncesIt()
    {
        Play.Start(floor: 3);
        Transform drum = Play.Find("Root/House/Floor3/Drum").transform;
        Vector3 rest = drum.position;

        Play.Tap("Root/House/Floor3/Drum");
        Host.Run(0.2f);
        Assert.True(drum.position.y > rest.y + 0.05f);
        Assert.True(drum.localScale.x > 1.05f);

        Host.Run(0.6f);
        Assert.Equal(rest, drum.position);
        Assert.Equal(Vector3.one, drum.localScale);
        Assert.Equal("drum", Play.Get<AudioSource>("Root/Main Camera").lastOneShot.name);
    }
}
