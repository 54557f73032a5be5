namespace PRINOVEL.Tests;

[Collection("App")]
public class ApiTests(AppFactory app)
{
    [Fact]
    public async Task Version_and_home_answer_without_a_token()
    {
        var client = app.CreateClient();
        Assert.Equal("0.0.0", await client.GetStringAsync("api/Version"));
        Assert.Equal("Bem-vindo à Home Controller!", await client.GetStringAsync("api/Home"));
    }
}
