public class UILabel {}
