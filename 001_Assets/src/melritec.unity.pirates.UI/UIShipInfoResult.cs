namespace melritec.unity.pirates.UI
{
    public class UIShipInfoResult : UIShipInfo
    {
        public UILabel GainedExp;

        public void SetGainedExp(int gainedExp)
        {
            GainedExp.text = "+" + gainedExp;
            GainedExp.gameObject.SetActive(true);
        }
    }
}
