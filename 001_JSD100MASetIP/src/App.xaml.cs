namespace JSD100MASetIP {

    public partial class App : System.Windows.Application {
    }
}
