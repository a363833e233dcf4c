using UnityEngine;

//! a glass (or bottle, or a tap's water) holding fluid, shown by a fluid sprite's height and colour
public class Glass : MonoBehaviour, IFillable
{
    public float capacity = 100;            //! units it holds when full
    public float amount;                    //! units in it
    public Color color = Color.white;       //! colour of the fluid in it
    public float flow = 50;                 //! units a second it takes from another fillable
    public SpriteRenderer fluid;            //! child sprite, its height (localScale.y) 1 when full

    void Start()
    {
        Show();
    }

    //! 0 empty .. 1 full
    public float getAmount()
    {
        return amount / capacity;
    }

    //! adds fluid of a colour, mixed in by amount; what overflows is spilt
    public void pourFluid(float add, Color fluidColor)
    {
        if (add <= 0)
        {
            return;
        }
        color = Color.Lerp(color, fluidColor, add / (amount + add));
        amount = Mathf.Min(amount + add, capacity);
        Show();
    }

    //! takes fluid from source at its flow, while source has some
    public void FillObject(IFillable source)
    {
        Glass from = (Glass)source;
        float add = Mathf.Min(flow * Time.deltaTime, from.amount);
        from.amount -= add;
        from.Show();
        pourFluid(add, from.color);
    }

    void Show()
    {
        Vector3 s = fluid.transform.localScale;
        s.y = getAmount();
        fluid.transform.localScale = s;
        fluid.color = color;
    }
}
