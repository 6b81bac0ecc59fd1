namespace AlleTro.Timer
{
    public delegate void TimeOutEventHandler();
}
