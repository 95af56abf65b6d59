namespace QUARATOR.Business.Address
{
    /// <summary>
    /// Режим заполнения поля адреса. The value is one digit of the address type's mask:
    /// 0 - the field is not used, 1 - it may be filled, 2 - it must be filled.
    /// The other names are the same three values as the screens and checks call them.
    /// </summary>
    public enum AddressFieldFillingMode
    {
        NotFilled = 0,
        Automatic = 1,
        Manual = 2,

        NotUse = NotFilled,
        NotUsed = NotFilled,
        NotShow = NotFilled,
        Disabled = NotFilled,

        UseAsIs = Automatic,
        ShouldBe = Automatic,
        FillRecommended = Automatic,

        LoadFromPost = Manual,
        NotEmpty = Manual,
        FillMandatory = Manual,
    }
}
