//! something that holds fluid
public interface IFillable
{
    void FillObject(IFillable source);   //! takes fluid from source
}
