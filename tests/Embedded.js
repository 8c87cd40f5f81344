var greeting = 'Hej på dig';
