namespace Advanced.WebService.PaymentGateway.DataProvider.DB
{
}
